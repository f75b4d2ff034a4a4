/* Stand-in for the display settings of Windows' user32.dll: keeps one display mode, 1920x1080 at
   0 degrees at first, answers EnumDisplaySettings with it, and on ChangeDisplaySettings stores the
   new mode and prints it. The app's build makes it with gcc off Windows. */
#include <stdio.h>

/* DEVMODEA, as ScreenRotation marshals it. */
typedef struct {
    char dmDeviceName[32];
    short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int dmFields;
    int dmPositionX, dmPositionY, dmDisplayOrientation, dmDisplayFixedOutput;
    short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    short dmLogPixels;
    int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
    int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
} DEVMODE;

#define ENUM_CURRENT_SETTINGS (-1)
#define DISP_CHANGE_SUCCESSFUL 0
#define DISP_CHANGE_BADMODE (-2)

static DEVMODE current = {
    .dmDeviceName = "DISPLAY1", .dmSize = sizeof(DEVMODE), .dmBitsPerPel = 32,
    .dmPelsWidth = 1920, .dmPelsHeight = 1080, .dmDisplayFrequency = 60,
};

int EnumDisplaySettings(const char *deviceName, int modeNum, DEVMODE *devMode)
{
    (void)deviceName;
    if (modeNum != ENUM_CURRENT_SETTINGS)
        return 0;

    *devMode = current;
    return 1;
}

int ChangeDisplaySettings(const DEVMODE *devMode, int flags)
{
    (void)flags;
    if (devMode == NULL)
        return DISP_CHANGE_BADMODE;

    current = *devMode;
    printf("user32 stand-in: display %dx%d, orientation %d\n",
           current.dmPelsWidth, current.dmPelsHeight, current.dmDisplayOrientation);
    fflush(stdout);
    return DISP_CHANGE_SUCCESSFUL;
}
