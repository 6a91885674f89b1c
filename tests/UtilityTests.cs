/*
 * Exercises the utilities library through xUnit: AES and string encryption round trips, every
 * StringSplitter overload and when its buffer may grow, concurrent writes to the thread-safe
 * dictionary and queue, great-circle distances, Recycler pooling of GameObjects, and GameObject
 * extension helpers. Tests run on the GameTest base, whose Host registers prefabs and advances a
 * frame so that destroyed objects compare equal to null.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TorlaNex.RocketBoy.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Opt = System.StringSplitOptions;

public class UtilityTests : GameTest {
	/// <summary>
	/// Counts the OnReset and OnRecycled messages it receives, so the Recycler test can check that
	/// each message arrives exactly once per pooling transition.
	/// </summary>
	public class Pooled : MonoBehaviour {
		public int resets, recycles;
		void OnReset() { resets++; }
		void OnRecycled() { recycles++; }
	}

	[Fact]
	public void CryptoRoundTripsAndAWrongSecretDoesNotDecrypt() {
		byte[] data = Encoding.UTF8.GetBytes("score=1234;ship=3;name=Ann");
		byte[] sealedData = Crypto.EncryptAES(data, "secret");
		Assert.Equal(data, Crypto.DecryptAES(sealedData, "secret"));
		byte[] wrong = null;
		// A wrong secret may throw CryptographicException or return other bytes; either way,
		// including a null result, the outcome must differ from the plaintext.
		try { wrong = Crypto.DecryptAES(sealedData, "other"); } catch (CryptographicException) { }
		Assert.NotEqual(data, wrong);
		Assert.Throws<ArgumentNullException>(() => Crypto.EncryptAES(data, ""));

		foreach (string secret in new[] { "k3y", "a much longer secret" }) {
			string text = Crypto.Crypt("Héllo wörld", secret);
			Assert.NotEqual("Héllo wörld", text);
			Assert.Equal("Héllo wörld", Crypto.Decrypt(text, secret));
			string other = null;
			try { other = Crypto.Decrypt(text, secret + "x"); } catch (CryptographicException) { }
			Assert.NotEqual("Héllo wörld", other);
		}
	}

	/// <summary>
	/// The buffer is reused between calls and can hold stale entries past the returned count, so
	/// only the first count entries are compared.
	/// </summary>
	static string[] Parts(StringSplitter s, int count) => s.buffer.Take(count).ToArray();

	// Runs one overload family; each '|' in a sample becomes the next of seps in turn.
	static void CheckSplitFamily(string[] seps, Func<StringSplitter, string, Opt?, bool, int> split) {
		// Each '|' becomes seps[n % seps.Length] in turn; with seps {",", " "}, "a||b|" becomes
		// "a, b," so mixed separators get tested.
		string V(string t) { int n = 0; return string.Concat(t.Select(c => c == '|' ? seps[n++ % seps.Length] : c.ToString())); }
		var abcde = new[] { "a", "b", "c", "d", "e" };
		var s = new StringSplitter(4);
		// A null option selects the overload without an options argument, which must keep empty
		// entries just as Opt.None does.
		Assert.Equal(new[] { "a", "", "b", "" }, Parts(s, split(s, V("a||b|"), null, false)));
		Assert.Equal(new[] { "" }, Parts(s, split(s, "", null, false)));
		Assert.Equal(new[] { "a", "b" }, Parts(s, split(s, V("|a||b|"), Opt.RemoveEmptyEntries, false)));
		Assert.Equal(0, split(s, "", Opt.RemoveEmptyEntries, false));
		Assert.Equal(new[] { "a", "", "b" }, Parts(s, split(s, V("a||b"), Opt.None, false)));
		// Five parts do not fit a capacity of 4, and the non-safe Split must throw rather than
		// grow.
		Assert.Throws<IndexOutOfRangeException>(() => split(s, V("a|b|c|d|e"), null, false));
		Assert.Throws<IndexOutOfRangeException>(() => split(s, V("a|b|c|d|e"), Opt.None, false));

		s = new StringSplitter(2);
		Assert.Equal(abcde, Parts(s, split(s, V("a|b|c|d|e"), null, true)));
		// SafeSplit has grown a capacity-2 buffer to hold five parts, and the test pins its new
		// length at 8.
		Assert.Equal(8, s.buffer.Length);
		s = new StringSplitter(1);
		Assert.Equal(new[] { "a" }, Parts(s, split(s, V("|a||"), Opt.RemoveEmptyEntries, true)));
		// With empties removed only "a" remains, so the capacity-1 buffer must stay at length 1.
		Assert.Single(s.buffer);
		Assert.Equal(abcde, Parts(s, split(s, V("a|b|c|d|e"), Opt.None, true)));
	}

	[Fact]
	public void StringSplitterSplitsEachWayAndOnlySafeSplitGrowsTheBuffer() {
		CheckSplitFamily(new[] { "," }, (s, v, o, safe) => o == null ? (safe ? s.SafeSplit(v, ',') : s.Split(v, ','))
			: (safe ? s.SafeSplit(v, ',', o.Value) : s.Split(v, ',', o.Value)));
		CheckSplitFamily(new[] { "--" }, (s, v, o, safe) => o == null ? (safe ? s.SafeSplit(v, "--") : s.Split(v, "--"))
			: (safe ? s.SafeSplit(v, "--", o.Value) : s.Split(v, "--", o.Value)));
		char[] set = { ',', ' ' };
		CheckSplitFamily(new[] { ",", " " }, (s, v, o, safe) => o == null ? (safe ? s.SafeSplit(v, set) : s.Split(v, set))
			: (safe ? s.SafeSplit(v, set, o.Value) : s.Split(v, set, o.Value)));

		var sp = new StringSplitter(4);
		// Matches are found left to right without overlap: "aa" consumes the first two characters,
		// leaving "" before the match and "a" after it.
		Assert.Equal(new[] { "", "a" }, Parts(sp, sp.Split("aaa", "aa")));
		Assert.Equal(new[] { "ab" }, Parts(sp, sp.Split("ab", "abc")));
		// An empty separator set never splits, so the whole input comes back as one part.
		Assert.Equal(new[] { "a,b" }, Parts(sp, sp.Split("a,b", new char[0])));
	}

	[Fact]
	public void ThreadSafeCollectionsKeepEveryConcurrentAdd() {
		var dict = new ThreadSafeDictionary<int, int>();
		var queue = new ThreadSafeQueue<int>();
		// Thread t writes keys t*2000 to t*2000+1999, so the eight ranges are disjoint and give
		// 16000 distinct keys, each mapped to its writing thread.
		var threads = Enumerable.Range(0, 8).Select(t => new Thread(() => {
			for (int i = 0; i < 2000; i++) {
				dict.Add(t * 2000 + i, t);
				queue.EnqueueSafe(t * 2000 + i);
			}
		})).ToList();
		threads.ForEach(t => t.Start());
		threads.ForEach(t => t.Join());

		Assert.Equal(16000, dict.CountSafe);
		Assert.True(Enumerable.Range(0, 16000).All(dict.ContainsKey));
		Assert.True(dict.TryGetValue(5 * 2000 + 7, out int owner) && owner == 5);
		Assert.Throws<ArgumentException>(() => dict.Add(3, 0));
		Assert.Equal(16000, queue.CountSafe);
		// Dequeue order across threads is unpredictable, so the values are sorted before
		// comparing.
		Assert.Equal(Enumerable.Range(0, 16000), Enumerable.Range(0, 16000).Select(_ => queue.DequeueSafe()).OrderBy(x => x));
	}

	[Fact]
	public void GeoLocationGivesAQuarterMeridianInEachUnit() {
		// From (0,0) to the pole (90,0) in statute miles, kilometres and nautical miles, checked
		// to one decimal place.
		foreach (var (unit, distance) in new[] { ('M', 6218.1), ('K', 10007.1), ('N', 5399.8) }) {
			Assert.Equal(distance, GeoLocation.CalculateDistance(0, 0, 90, 0, unit), 1);
		}
		Assert.Equal(0, GeoLocation.CalculateDistance(51.3, 0.1, 51.3, 0.1, 'K'));
	}

	[Fact]
	public void RecyclerReusesRecycledClonesUntilCleared() {
		// Empties the pool so a clone left by an earlier test cannot be handed back here.
		Recycler.Clear();
		var template = new GameObject("Bullet");
		template.AddComponent<Pooled>();
		Host.RegisterPrefab("Test/Bullet", template);
		Assert.Null(Recycler.Instantiate(null, Vector3.zero, Quaternion.identity));

		GameObject a = Recycler.Instantiate(template, new Vector3(1, 2, 0));
		Assert.Equal(1, a.GetComponent<Pooled>().resets);

		Recycler.Recycle(a);
		// Recycling an already recycled object again, through its transform, must not send a
		// second OnRecycled.
		Recycler.Recycle(a.transform);
		Assert.True(!a.activeSelf && a.transform.parent.name == "RecycledObjects");
		Assert.Equal(1, a.GetComponent<Pooled>().recycles);

		GameObject b = Recycler.Instantiate(template, new Vector3(3, 0, 0));
		// The pooled clone is reused, moved to the new position, reparented under the live
		// container and reset a second time.
		Assert.Same(a, b);
		Assert.True(b.activeSelf && b.transform.position == new Vector3(3, 0, 0) && b.transform.parent.name == "RecyclerLiveObjects");
		Assert.Equal(2, b.GetComponent<Pooled>().resets);
		GameObject c = Recycler.Instantiate(template);
		// The pool is empty again, so a new clone is made.
		Assert.NotSame(a, c);

		var plain = new GameObject("Plain");
		Recycler.Recycle(plain);
		c.transform.SetParent(null);
		Recycler.Recycle(a);
		Recycler.Clear();
		Recycler.Recycle(c);
		Host.Step();
		// The next step must have destroyed three objects: the one the Recycler never created, the
		// clone pooled before Clear, and the clone recycled after Clear.
		Assert.True(plain == null && a == null && c == null);
		GameObject d = Recycler.Instantiate(template);
		Assert.True(d != null && d.transform.parent.name == "RecyclerLiveObjects");
	}

	[Fact]
	public void GameExtensionsSearchLayerColourAndAddChild() {
		GameObject Node(string name, GameObject parent) {
			var g = new GameObject(name);
			g.transform.SetParent(parent?.transform);
			return g;
		}
		GameObject root = Node("Root", null), panel = Node("Panel", root), label = Node("Label", panel);
		GameObject deep = Node("Twin", label), shallow = Node("Twin", root), prefab = Node("Item", panel);
		Text text = label.AddComponent<Text>();
		// The label is inactive, so Search must still find components on inactive objects.
		label.SetActive(false);

		Assert.Same(text, root.Search<Text>("Label"));
		Assert.Null(root.Search<Text>("Panel"));
		// Two objects are named "Twin"; the direct child of root must win over the deeper one,
		// even though the deeper one was created first.
		Assert.Same(shallow.transform, root.transform.Search("Twin"));
		Assert.Same(text, deep.SearchParents<Text>());
		// SearchParents checks the starting object itself before walking up.
		Assert.Same(text, label.SearchParents<Text>());

		root.SetLayersRecursively(5);
		Assert.True(new[] { panel, deep, prefab }.All(g => g.layer == 5));
		Assert.Equal("<color=#FF0000FF>hi</color>", "hi".UIColorString(Color.red));

		panel.transform.position = new Vector3(10, 0, 0);
		panel.transform.localScale = Vector3.one * 2;
		prefab.transform.localPosition = new Vector3(1, 2, 0);
		prefab.transform.localScale = Vector3.one * 2;
		prefab.SetActive(false);
		// The copy takes prefab's parent, local position and scale, and is active even though
		// prefab is inactive.
		GameObject copy = root.AddChild(prefab);
		Assert.Same(panel.transform, copy.transform.parent);
		Assert.Equal(new Vector3(1, 2, 0), copy.transform.localPosition);
		Assert.Equal(Vector3.one * 2, copy.transform.localScale);
		Assert.True(copy.activeSelf);

		GameObject moved = text.AddChild(prefab, root);
		Assert.Same(root.transform, moved.transform.parent);
		// The panel at (10,0,0) with scale 2 puts prefab's local (1,2,0) at world (12,4,0); the
		// moved copy keeps that world position under its new parent root.
		Assert.Equal(new Vector3(12, 4, 0), moved.transform.position);
	}
}
