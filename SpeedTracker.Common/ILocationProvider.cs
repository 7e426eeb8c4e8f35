/*
 * Disposable location source: Start and Stop control it, LocationUpdated reports new locations,
 * and LastLocation keeps the latest.
 */
using System;

namespace SpeedTracker.Common
{
	public interface ILocationProvider : IDisposable
	{
		string Name
		{
			get;
		}

		event EventHandler<LocationUpdatedEventArgs> LocationUpdated;

		bool IsActive
		{
			get;
		}

		bool HasFix
		{
			get;
		}

		Location LastLocation
		{
			get;
		}

		void Start();

		void Stop();
	}
}
