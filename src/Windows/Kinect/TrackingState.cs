using UnityEngine;

namespace Windows.Kinect
{
	/// <summary>
	/// TrackingState enumeration contains all possible states tracked by the Kinect sensor.
	/// </summary>
	public enum TrackingState
	{
		/// <summary>
		/// Indicates that tracking is not active. No data is available.
		/// </summary>
		NotTracked = 0,

		/// <summary>
		/// Indicates that tracking would normally be active, but some position or orientation data 
		/// is invalid because it was calculated from incomplete data. An example would be if the 
		/// full position or orientation cannot be tracked due to occlusion or clipping; but data 
		/// can be inferred (or assumed) for the position or orientation.
		/// </summary>
		Inferred = 1,

		/// <summary>
		/// Indicates that either all position or orientations are actively being streamed by the 
		/// sensor, and the data is being calculated by the sensor or from the skeletal tracking system.
		/// </summary>
		Tracked = 2
	}
}
