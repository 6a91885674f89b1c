/// <summary>
/// Tutorial menu that adds nothing to the Menu base class.
/// </summary>
public class Menu_Tutorial : Menu
{
    
}
