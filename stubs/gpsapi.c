/*
 * Stand-in for the phone's GPS device and its GPS Intermediate Driver, gpsapi.dll. It plays back
 * the text file named by the environment variable GPS_FIXES, one line a position:
 * "latitude longitude speed_knots heading altitude", or "nofix". Each position is stamped with the
 * current UTC time. A "nofix" line and the end of the file give a position with no valid fields.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/time.h>

#define ERROR_INVALID_PARAMETER 87

#define GPS_VALID_UTC_TIME 0x1
#define GPS_VALID_LATITUDE 0x2
#define GPS_VALID_LONGITUDE 0x4
#define GPS_VALID_SPEED 0x8
#define GPS_VALID_HEADING 0x10
#define GPS_VALID_ALTITUDE_WRT_SEA_LEVEL 0x40

/* The leading fields of GPS_POSITION that are filled; the caller's buffer holds the rest. */
typedef struct {
	uint32_t dwVersion;
	uint32_t dwSize;
	uint32_t dwValidFields;
	uint32_t dwFlags;
	uint16_t stUTCTime[8];
	double dblLatitude;
	double dblLongitude;
	float flSpeed;
	float flHeading;
	double dblMagneticVariation;
	float flAltitudeWRTSeaLevel;
} GPS_POSITION;

void *GPSOpenDevice(void *hNewLocationData, void *hDeviceStateChange, const void *szDeviceName, uint32_t dwFlags)
{
	const char *path = getenv("GPS_FIXES");
	(void)hNewLocationData; (void)hDeviceStateChange; (void)szDeviceName; (void)dwFlags;
	return path ? fopen(path, "r") : NULL;
}

uint32_t GPSGetPosition(void *hGPSDevice, GPS_POSITION *pGPSPosition, uint32_t dwMaximumAge, uint32_t dwFlags)
{
	char line[256];
	struct timeval now;
	struct tm utc;
	(void)dwMaximumAge; (void)dwFlags;

	if (hGPSDevice == NULL || pGPSPosition == NULL)
		return ERROR_INVALID_PARAMETER;

	pGPSPosition->dwValidFields = 0;
	if (fgets(line, sizeof line, (FILE *)hGPSDevice) == NULL ||
	    sscanf(line, "%lf %lf %f %f %f", &pGPSPosition->dblLatitude, &pGPSPosition->dblLongitude,
	           &pGPSPosition->flSpeed, &pGPSPosition->flHeading, &pGPSPosition->flAltitudeWRTSeaLevel) != 5)
		return 0;

	gettimeofday(&now, NULL);
	gmtime_r(&now.tv_sec, &utc);
	pGPSPosition->stUTCTime[0] = utc.tm_year + 1900;
	pGPSPosition->stUTCTime[1] = utc.tm_mon + 1;
	pGPSPosition->stUTCTime[2] = utc.tm_wday;
	pGPSPosition->stUTCTime[3] = utc.tm_mday;
	pGPSPosition->stUTCTime[4] = utc.tm_hour;
	pGPSPosition->stUTCTime[5] = utc.tm_min;
	pGPSPosition->stUTCTime[6] = utc.tm_sec;
	pGPSPosition->stUTCTime[7] = now.tv_usec / 1000;
	pGPSPosition->dwValidFields = GPS_VALID_UTC_TIME | GPS_VALID_LATITUDE | GPS_VALID_LONGITUDE |
		GPS_VALID_SPEED | GPS_VALID_HEADING | GPS_VALID_ALTITUDE_WRT_SEA_LEVEL;
	return 0;
}

uint32_t GPSCloseDevice(void *hGPSDevice)
{
	if (hGPSDevice != NULL)
		fclose((FILE *)hGPSDevice);
	return 0;
}
