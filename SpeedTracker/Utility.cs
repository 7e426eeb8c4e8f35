using System;
using SpeedTracker.Common;
using SpeedTracker.Converters;

namespace SpeedTracker
{
	public class Utility
	{
		/// <summary>
		/// Mean radius of the earth in meters.
		/// </summary>
		private const double EarthRadius = 6371000;

		/// <summary>
		/// Great-circle (haversine) distance between the two positions, in the given unit.
		/// </summary>
		public static double CalcDistance( Location a, Location b, DistanceUnit unit )
		{
			double dLat = ToRadians( b.Latitude - a.Latitude );
			double dLon = ToRadians( b.Longitude - a.Longitude );
			double h = Math.Sin( dLat / 2 ) * Math.Sin( dLat / 2 ) +
				Math.Cos( ToRadians( a.Latitude ) ) * Math.Cos( ToRadians( b.Latitude ) ) * Math.Sin( dLon / 2 ) * Math.Sin( dLon / 2 );
			double meters = 2 * EarthRadius * Math.Asin( Math.Sqrt( h ) );

			ConverterBase converter = ConverterCatalog.GetConverter( "meter", unit == DistanceUnit.Miles ? "mile" : "kilometer" );
			return (double)converter.Convert( meters, typeof(double), null, null );
		}

		/// <summary>
		/// Distance between the two positions per hour between their time stamps.
		/// </summary>
		public static double CalcSpeed( Location a, Location b, DistanceUnit unit )
		{
			return CalcDistance( a, b, unit ) / b.TimeStamp.Subtract( a.TimeStamp ).TotalHours;
		}

		private static double ToRadians( double degrees )
		{
			return degrees * Math.PI / 180;
		}
	}
}
