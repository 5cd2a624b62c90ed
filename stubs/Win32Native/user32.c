/*
 * Stand-in for the few user32.dll functions the project calls (032 EvraRen.UI.Controls), for
 * Mono's X11 WinForms. Mono's window handles are X11 windows, so these work on the X display
 * through libX11, opened at run time (no X11 headers or link needed). Without a display every
 * call reports "nothing", which lets the callers fall back to their managed path.
 *   WindowFromPoint: the deepest X window under a screen point, i.e. the Mono control there.
 *   SendMessage:     WM_MOUSEWHEEL is handed to Mono's message queue for that window (posted
 *                    through Mono's own post-message atom); any other message is ignored and
 *                    answers 0 (e.g. TCM_SETMINTABWIDTH, which tunes a native tab control).
 *   SetWindowPos:    not reached under Mono (see below); reports failure.
 */
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

typedef unsigned long XID;
typedef struct _XDisplay Display;

typedef struct {
    int type;
    unsigned long serial;
    int send_event;
    Display *display;
    XID window;
    XID message_type;
    int format;
    union { char b[20]; short s[10]; long l[5]; } data;
} XClientMessageEvent;

typedef union {
    int type;
    XClientMessageEvent xclient;
    long pad[24];
} XEvent;

typedef struct { int x, y; } POINT;

#define ClientMessage 33
#define WM_MOUSEWHEEL 0x020A

static struct {
    int loaded;
    Display *display;
    Display *(*XOpenDisplay)(const char *);
    XID (*XDefaultRootWindow)(Display *);
    int (*XTranslateCoordinates)(Display *, XID, XID, int, int, int *, int *, XID *);
    XID (*XInternAtom)(Display *, const char *, int);
    int (*XSendEvent)(Display *, XID, int, long, XEvent *);
    int (*XFlush)(Display *);
} x11;

/* Opens libX11 and a connection to $DISPLAY once; NULL when either is missing. */
static Display *display(void)
{
    if (!x11.loaded) {
        x11.loaded = 1;
        void *lib = dlopen("libX11.so.6", RTLD_LAZY | RTLD_GLOBAL);
        if (lib == NULL)
            return NULL;
        x11.XOpenDisplay = dlsym(lib, "XOpenDisplay");
        x11.XDefaultRootWindow = dlsym(lib, "XDefaultRootWindow");
        x11.XTranslateCoordinates = dlsym(lib, "XTranslateCoordinates");
        x11.XInternAtom = dlsym(lib, "XInternAtom");
        x11.XSendEvent = dlsym(lib, "XSendEvent");
        x11.XFlush = dlsym(lib, "XFlush");
        if (x11.XOpenDisplay && x11.XDefaultRootWindow && x11.XTranslateCoordinates &&
            x11.XInternAtom && x11.XSendEvent && x11.XFlush)
            x11.display = x11.XOpenDisplay(NULL);
    }
    return x11.display;
}

void *WindowFromPoint(POINT point)
{
    Display *dpy = display();
    if (dpy == NULL)
        return NULL;

    XID root = x11.XDefaultRootWindow(dpy);
    XID window = root, child = 0;
    int x, y;
    /* Walks down the stack of windows that contain the point, to the innermost one. */
    while (x11.XTranslateCoordinates(dpy, root, window, point.x, point.y, &x, &y, &child) && child != 0)
        window = child;
    return window == root ? NULL : (void *)(uintptr_t)window;
}

intptr_t SendMessage(void *hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    Display *dpy = display();
    if (dpy == NULL || hWnd == NULL || msg != WM_MOUSEWHEEL)
        return 0;

    /* Mono's X11 driver turns this client message into the message itself, for that window,
       in its own queue; it is posted, so the call returns before the window handles it. */
    XEvent event = { 0 };
    event.xclient.type = ClientMessage;
    event.xclient.display = dpy;
    event.xclient.window = (XID)(uintptr_t)hWnd;
    event.xclient.message_type = x11.XInternAtom(dpy, "_SWF_PostMessageAtom", 0);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)(uintptr_t)hWnd;
    event.xclient.data.l[1] = (long)msg;
    event.xclient.data.l[2] = (long)wParam;
    event.xclient.data.l[3] = (long)lParam;
    x11.XSendEvent(dpy, (XID)(uintptr_t)hWnd, 0, 0, &event);
    x11.XFlush(dpy);
    return 0;
}

/* Its only caller repositions the native drop-down list of a combo box when it gets
   WM_CTLCOLORLISTBOX; Mono's combo box drops down a managed popup and never sends that message.
   Nothing to move here: reports failure. */
int SetWindowPos(void *hWnd, void *hWndInsertAfter, int x, int y, int cx, int cy, unsigned int flags)
{
    return 0;
}
