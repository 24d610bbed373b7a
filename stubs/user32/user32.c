/* Stand-in for the Windows user32.dll calls that TimedMessageBox makes (FindWindow, EndDialog), for Mono on X11:
 * FindWindow finds the top-level window with the given title (the class, "#32770" for a message box, is not kept
 * by X11); EndDialog asks that window to close, as its close box would. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

static Window findTitled(Display *pDisplay, Window wnd, const char *strTitle)
{
	char *strName = NULL;
	if (XFetchName(pDisplay, wnd, &strName) && strName) {
		int bSame = strcmp(strName, strTitle) == 0;
		XFree(strName);
		if (bSame)
			return wnd;
	}
	Window wndRoot, wndParent, *aWndChildren = NULL, wndFound = 0;
	unsigned int nChildren = 0;
	if (XQueryTree(pDisplay, wnd, &wndRoot, &wndParent, &aWndChildren, &nChildren)) {
		for (unsigned int n = 0; n < nChildren && !wndFound; n++)
			wndFound = findTitled(pDisplay, aWndChildren[n], strTitle);
		if (aWndChildren)
			XFree(aWndChildren);
	}
	return wndFound;
}

void *FindWindow(const char *strClassName, const char *strWindowName)
{
	Display *pDisplay = XOpenDisplay(NULL);
	if (!pDisplay || !strWindowName)
		return 0;
	Window wnd = findTitled(pDisplay, DefaultRootWindow(pDisplay), strWindowName);
	XCloseDisplay(pDisplay);
	return (void *)wnd;
}

int EndDialog(void *hDlg, void *nResult)
{
	Display *pDisplay = XOpenDisplay(NULL);
	if (!pDisplay)
		return 0;
	XEvent evt;
	memset(&evt, 0, sizeof(evt));
	evt.xclient.type = ClientMessage;
	evt.xclient.window = (Window)hDlg;
	evt.xclient.message_type = XInternAtom(pDisplay, "WM_PROTOCOLS", False);
	evt.xclient.format = 32;
	evt.xclient.data.l[0] = XInternAtom(pDisplay, "WM_DELETE_WINDOW", False);
	evt.xclient.data.l[1] = CurrentTime;
	XSendEvent(pDisplay, (Window)hDlg, False, NoEventMask, &evt);
	XCloseDisplay(pDisplay);
	return 1;
}
