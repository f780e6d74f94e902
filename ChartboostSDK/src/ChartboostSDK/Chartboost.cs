using UnityEngine;



using ChartboostSDK;

/**
 * Chartboost Sdk
 */

namespace ChartboostSDK
{
	// Levels
	public enum CBLevelType
	{
		/// <summary>
		/// Values start at 1, so CURRENT_AREA is 2 and OTHER_NONSEQUENTIAL is 5. Inserting a member
		/// shifts every member after it.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA,
		CHARACTER_LEVEL,
		OTHER_SEQUENTIAL,
		OTHER_NONSEQUENTIAL,
	};
	
	// How status bar should be treated in-app
	public enum CBStatusBarBehavior
	{
		// Ignore - tappable buttons will not be in safe-area on iPhone X (default, for backwards-compatibility)
		Ignore,

		// Respect tappable buttons - tappable buttons will be in safe area on iPhone X and did SMOM ads will avoid the tappable portion of the status bar in app.
		RespectButtons,

		// Respect - entire status bar will be respected in-app and tappable buttons will be in safe area on iPhone X, SMOM ads will avoid phone notches
		Respect
	}
	
	
	// list of valid errors returned by click failure
	public enum CBClickError
	{
		/// <summary>
		/// Implicit values run from 0 to 3 in this order, so reordering changes them.
		/// </summary>
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal,
	}
	
}
