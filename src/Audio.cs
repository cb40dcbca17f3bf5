/*
 * Measures loudness as the root mean square of one block of output samples, taken either from
 * everything the audio listener hears or from a single AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Audio {
	public static float time = 0f, output = 0f;
	public static float GetRMS(int sampleSize = 256, int channelUsed = 0) {
		// The size is rounded to a power of two, as GetOutputData expects; a request of 300
		// becomes 256.
		sampleSize = Mathf.ClosestPowerOfTwo(sampleSize);
		float[] samples = new float[sampleSize];
		AudioListener.GetOutputData(samples, channelUsed);
		float sum = 0f;
		foreach (float s in samples) {
			sum+= s*s;
		}
		// The result is the square root of the mean of the squared samples, so a block where every
		// sample is 0.5 gives 0.5.
		return Mathf.Sqrt(sum/samples.Length);
	}
	public static float GetRMS(AudioSource aSource, int sampleSize = 256, int channelUsed = 0) {
		sampleSize = Mathf.ClosestPowerOfTwo(sampleSize);
		float[] samples = new float[sampleSize];
		aSource.GetOutputData(samples, channelUsed);
		float sum = 0f;
		foreach (float s in samples) {
			sum+= s*s;
		}
		return Mathf.Sqrt(sum/samples.Length);
	}
}
