/*
 * Stand-in for DogLicense_X64.dll, the native library of the licence dongle, which can't be had
 * here. The dongle is a licence device and is not rebuilt: this stand-in always refuses. Every
 * entry point that BelleTro.CBelleTro declares returns DOG_LICENSE_NO_DONGLE, and sets ret1 to it
 * where there is one. It writes no handle, days, date, version, machine code, register info or
 * authority, and no setting, file or call makes it accept.
 */
#include <stddef.h>

#define DOG_LICENSE_NO_DONGLE (-1)

int DogLicenseInit(int dog_id, int *dog_handle)
{
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseClose(int dog_handle)
{
    return DOG_LICENSE_NO_DONGLE;
}

int GetVision(double *vision)
{
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseGet_RemainDays(int dog_handle, int *ReMainDays)
{
    return DOG_LICENSE_NO_DONGLE;
}

char *DogLicenseGet_RegisterInfo(int dog_handle, int *ret1)
{
    *ret1 = DOG_LICENSE_NO_DONGLE;
    return NULL;
}

int DogLicenseGet_RegisterInfo2(int dog_handle, char *machinecode)
{
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseGet_Registerstatus(int dog_handle, int *ret1)
{
    *ret1 = DOG_LICENSE_NO_DONGLE;
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseSet_RegisterCode(int dog_handle, char *pregistercode, int *ret1)
{
    *ret1 = DOG_LICENSE_NO_DONGLE;
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseGet_DateStatus(int dog_handle, int *year, int *month, int *day, int *hour, int *minute, int *second)
{
    return DOG_LICENSE_NO_DONGLE;
}

int DogLicenseRead_Authority(int dog_handle, char *buffer)
{
    return DOG_LICENSE_NO_DONGLE;
}
