/*
 * Stand-in for the native package library HLLib.dll, which can't be had here. A small C library
 * with only the calls the program makes; built by the build into libHLLib.so, which Mono loads
 * for HLLib.dll.
 */
#include <stdint.h>

/* The options of HLOption in src/NativeTypes.cs. */
enum
{
	HL_VERSION = 0,
	HL_OVERWRITE_FILES = 1
};

/* The version of the interface this library implements, the one WinMain checks. */
#define HL_INTERFACE_VERSION 33818112u

static int bOverwriteFiles = 0;

uint32_t hlGetUnsignedInteger(int eOption)
{
	return eOption == HL_VERSION ? HL_INTERFACE_VERSION : 0;
}

void hlSetBoolean(int eOption, uint8_t bValue)
{
	if(eOption == HL_OVERWRITE_FILES)
		bOverwriteFiles = bValue != 0;
}
