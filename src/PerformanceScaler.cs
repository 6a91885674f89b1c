/*
 * Measures a smoothed frame rate into a ring buffer. Once the buffer has filled, it checks the
 * average every 60th frame and disables the first listed behaviour whose threshold is at or above
 * that average, one per check. A downgrade restarts the buffer counts. After cyclesToCheck full
 * passes with no downgrade, the component switches itself off, e.g. 1000 frames and 10 cycles stop
 * it after 10000 frames.
 */
using UnityEngine;

public class PerformanceScaler : MonoBehaviour {
    [System.Serializable]
    public class PerformanceDowngrade {
        public MonoBehaviour monoBehaviour;
        public int fpsThreshold;
        public bool isDisabled;
    }

    public PerformanceDowngrade[] performanceDowngrades;
    public int framesToAverage = 1000;
    public int cyclesToCheck = 10;

    public float fps;
    public float frameTime;
    public float average;
    private float deltaTime;

    private float[] frameValues;
    private int currentFrameIndex;
    private int fullyPopulated;

    private void Awake() {
        // The buffer length is fixed here, so later changes to framesToAverage don't resize it.
        frameValues = new float[framesToAverage];
    }

    private void Update() {
        if(fullyPopulated >= cyclesToCheck) {
            enabled = false;
            return;
        }

        // Uses exponential smoothing with weight 0.1. deltaTime starts at zero, so the first
        // samples read high.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        frameTime = deltaTime * 1000.0f;
        fps = 1.0f / deltaTime;
        frameValues[currentFrameIndex] = fps;

        currentFrameIndex++;
        if(currentFrameIndex >= frameValues.Length) {
            fullyPopulated++;
            currentFrameIndex = 0;
        }

        if(fullyPopulated > 0 && Time.frameCount % 60 == 0) {
            average = 0;
            for(int i = 0; i < frameValues.Length; i++) {
                average += frameValues[i];
            }
            average /= frameValues.Length;

            for(int i = 0; i < performanceDowngrades.Length; i++) {
                if(performanceDowngrades[i].isDisabled) { continue; }
                if(average <= performanceDowngrades[i].fpsThreshold) {
                    Logger.Log(string.Format("Disabled {0} because FPS average was {1}",
                        performanceDowngrades[i].monoBehaviour, average), null);

                    fullyPopulated = 0;
                    currentFrameIndex = 0;

                    performanceDowngrades[i].monoBehaviour.enabled = false;
                    performanceDowngrades[i].isDisabled = true;

                    return;
                }
            }
        }
    }
}
