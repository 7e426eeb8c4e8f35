/*
 * Stand-in for the phone's system library, coredll.dll, which Linux lacks. It exports only what
 * SpeedTracker calls there. LocalAlloc and LocalFree are exported by ordinal on the device
 * (#33 and #36): the Makefile renames the symbols to those names.
 * GetDeviceUniqueID is not exported, so the Marketplace licence check keeps failing here.
 */
#include <stdio.h>
#include <stdlib.h>

/* Nothing to keep awake here: one line shows that the keep-awake timer works. */
void SystemIdleTimerReset(void)
{
	fprintf(stderr, "coredll: SystemIdleTimerReset\n");
}

/* Always zeroed memory, whatever the flags ask. */
void *LocalAlloc(unsigned int flags, int byteCount)
{
	(void)flags;
	return calloc(1, byteCount);
}

/* NULL on success, as on the device. */
void *LocalFree(void *hMem)
{
	free(hMem);
	return NULL;
}
