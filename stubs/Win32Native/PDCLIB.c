/*
 * Stand-in for Photron's camera library PDCLIB.dll (Windows), built by the build with gcc into
 * libPDCLIB.so and mapped with Mono's dllmap in EvraRen.Domain.Cameras.dll.config. Only the
 * functions 004's PhotronSdk declares. It is a device library and finds no camera: PDC_Init
 * succeeds, PDC_DetectDeviceLV detects 0 devices, and every call on a device fails (returns
 * PDC_FAILED) with PDC_ERROR_ILLEGAL_DEV_NO, as no device was ever opened.
 */
#include <stdint.h>
#include <stddef.h>

typedef uint32_t u32;

#define PDC_FAILED 0
#define PDC_SUCCEEDED 1
#define PDC_ERROR_NOERROR 1
#define PDC_ERROR_UNINITIALIZE 2
#define PDC_ERROR_ILLEGAL_DEV_NO 3
#define PDC_ERROR_NODEVICE 100

static int initialised;

static u32 fail(u32 *err, u32 code) { if (err) *err = code; return PDC_FAILED; }
static u32 no_device(u32 *err) { return fail(err, initialised ? PDC_ERROR_ILLEGAL_DEV_NO : PDC_ERROR_UNINITIALIZE); }

u32 PDC_Init(u32 *err) { initialised = 1; *err = PDC_ERROR_NOERROR; return PDC_SUCCEEDED; }

u32 PDC_DetectDeviceLV(u32 interfaceCode, u32 *detectNo, u32 detectNum, u32 detectParam, u32 *detectCount,
                       u32 *deviceCodes, u32 *tmpDeviceNos, u32 *interfaceCodes, u32 *err)
{
    if (!initialised) return fail(err, PDC_ERROR_UNINITIALIZE);
    *detectCount = 0;
    *err = PDC_ERROR_NOERROR;
    return PDC_SUCCEEDED;
}

u32 PDC_OpenDeviceLV(u32 deviceCode, u32 tmpDeviceNo, u32 interfaceCode, u32 *deviceNo, u32 *err)
{
    return fail(err, initialised ? PDC_ERROR_NODEVICE : PDC_ERROR_UNINITIALIZE);
}

u32 PDC_CloseDevice(u32 dev, u32 *err) { return no_device(err); }
u32 PDC_GetDeviceName(u32 dev, u32 nameNo, char *name, u32 *err) { return no_device(err); }
u32 PDC_GetDeviceID(u32 dev, u32 *id, u32 *err) { return no_device(err); }
u32 PDC_GetStatus(u32 dev, u32 *status, u32 *err) { return no_device(err); }
u32 PDC_SetStatus(u32 dev, u32 status, u32 *err) { return no_device(err); }
u32 PDC_IsFunction(u32 dev, u32 child, u32 function, char *value, u32 *err) { return no_device(err); }
u32 PDC_GetVariableRestriction(u32 dev, u32 *ws, u32 *hs, u32 *xs, u32 *ys, u32 *mw, u32 *mh, u32 *free, u32 *err) { return no_device(err); }
u32 PDC_GetShutterSpeedFps(u32 dev, u32 child, u32 *fps, u32 *err) { return no_device(err); }
u32 PDC_GetMemShutterSpeedFps(u32 dev, u32 child, u32 *fps, u32 *err) { return no_device(err); }
u32 PDC_SetShutterSpeedFps(u32 dev, u32 child, u32 fps, u32 *err) { return no_device(err); }
u32 PDC_GetShutterSpeedFpsList(u32 dev, u32 child, u32 *count, u32 *list, u32 *err) { return no_device(err); }
u32 PDC_GetSensorGainMode(u32 dev, u32 child, u32 *mode, u32 *err) { return no_device(err); }
u32 PDC_SetSensorGainMode(u32 dev, u32 child, u32 mode, u32 *err) { return no_device(err); }
u32 PDC_GetRecordRate(u32 dev, u32 child, u32 *rate, u32 *err) { return no_device(err); }
u32 PDC_GetMemRecordRate(u32 dev, u32 child, u32 *rate, u32 *err) { return no_device(err); }
u32 PDC_SetRecordRate(u32 dev, u32 child, u32 rate, u32 *err) { return no_device(err); }
u32 PDC_GetRecordRateList(u32 dev, u32 child, u32 *count, u32 *list, u32 *err) { return no_device(err); }
u32 PDC_GetVariableRecordRateList(u32 dev, u32 child, u32 *count, u32 *list, u32 *err) { return no_device(err); }
u32 PDC_GetVariableChannelInfo(u32 dev, u32 ch, u32 *rate, u32 *w, u32 *h, u32 *x, u32 *y, u32 *err) { return no_device(err); }
u32 PDC_SetVariableChannelInfo(u32 dev, u32 ch, u32 rate, u32 w, u32 h, u32 x, u32 y, u32 *err) { return no_device(err); }
u32 PDC_SetVariableChannel(u32 dev, u32 child, u32 ch, u32 *err) { return no_device(err); }
u32 PDC_GetVariableMaxRate(u32 dev, u32 w, u32 h, u32 *rate, u32 *err) { return no_device(err); }
u32 PDC_GetResolution(u32 dev, u32 child, u32 *w, u32 *h, u32 *err) { return no_device(err); }
u32 PDC_GetMemResolution(u32 dev, u32 child, u32 *w, u32 *h, u32 *err) { return no_device(err); }
u32 PDC_GetMaxResolution(u32 dev, u32 child, u32 *w, u32 *h, u32 *err) { return no_device(err); }
u32 PDC_GetResolutionList(u32 dev, u32 child, u32 *count, u32 *list, u32 *err) { return no_device(err); }
u32 PDC_SetResolution(u32 dev, u32 child, u32 w, u32 h, u32 *err) { return no_device(err); }
u32 PDC_SetExternalInMode(u32 dev, u32 port, u32 mode, u32 *err) { return no_device(err); }
u32 PDC_SetExternalOutMode(u32 dev, u32 port, u32 mode, u32 *err) { return no_device(err); }
u32 PDC_GetMaxFrames(u32 dev, u32 child, u32 *frames, u32 *blocks, u32 *err) { return no_device(err); }
u32 PDC_SetTriggerMode(u32 dev, u32 mode, u32 after, u32 random, u32 count, u32 *err) { return no_device(err); }
u32 PDC_SetRecReady(u32 dev, u32 *err) { return no_device(err); }
u32 PDC_SetEndless(u32 dev, u32 *err) { return no_device(err); }
u32 PDC_TriggerIn(u32 dev, u32 *err) { return no_device(err); }
u32 PDC_GetMemFrameInfo(u32 dev, u32 child, void *frameInfo, u32 *err) { return no_device(err); }
u32 PDC_SetBurstTransfer(u32 dev, u32 mode, u32 *err) { return no_device(err); }
u32 PDC_GetMemImageData(u32 dev, u32 child, int32_t frame, u32 bitDepth, void *data, u32 *err) { return no_device(err); }
u32 PDC_GetLiveImageData(u32 dev, u32 child, u32 bitDepth, void *data, u32 *err) { return no_device(err); }
