/*
 * Event arguments that carry a single settable text Message string.
 */
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public AdFailedToLoadEventArgs()
		{
		}

		public String Message { get; set; }
	}
}
