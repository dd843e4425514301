/*
 * Stand-in for the two user32.dll calls the library makes, which have no Linux target:
 * GetWindow (NSApplication: the z-order of the program's windows) and GetKeyboardState
 * (MainMessageFilter: the shift and control keys). src/NextStep.dll.config maps "user32.dll"
 * to this library, built by stubs/Stubs.csproj with gcc. It answers from the X server of
 * $DISPLAY: the stacking order of the windows and the keys held down.
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/keysym.h>

#define GW_HWNDFIRST 0
#define GW_HWNDNEXT 2

static Display *dpy;

static int open_display(void)
{
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	return dpy != NULL;
}

/* The children of w, bottom to top, and its parent. */
static unsigned int children(Window w, Window **list, Window *parent)
{
	Window root, par;
	unsigned int n = 0;
	*list = NULL;
	if (!XQueryTree(dpy, w, &root, &par, list, &n))
		return 0;
	if (parent)
		*parent = par;
	return n;
}

static Window parent_of(Window w)
{
	Window *list, par = 0;
	children(w, &list, &par);
	if (list)
		XFree(list);
	return par;
}

/* The handle at the given depth below w, following first children; 0 if there is none. */
static Window descend(Window w, int depth)
{
	while (w && depth-- > 0) {
		Window *list;
		unsigned int n = children(w, &list, NULL);
		w = n ? list[0] : 0;
		if (list)
			XFree(list);
	}
	return w;
}

/*
 * A window handle is the client window inside a frame window (one more, a window manager's, may
 * enclose it). The frames stacked with it are the children of the first ancestor that is the
 * root or holds more than one window; *top is h's frame there, *depth the levels from it to h.
 */
static Window stacking_parent(Window h, Window *top, int *depth)
{
	Window root = DefaultRootWindow(dpy), w = parent_of(h), p;
	*depth = 1;
	for (;;) {
		Window *list;
		unsigned int n;
		p = parent_of(w);
		if (!p)
			return 0;
		n = children(p, &list, NULL);
		if (list)
			XFree(list);
		if (p == root || n > 1)
			break;
		w = p;
		(*depth)++;
	}
	*top = w;
	return p;
}

unsigned long GetWindow(unsigned long hwnd, unsigned int flag)
{
	Window top = 0, *list, result = 0;
	int depth, i, found = 0;
	unsigned int n;
	Window p;
	if (!hwnd || !open_display())
		return 0;
	p = stacking_parent(hwnd, &top, &depth);
	if (!p)
		return 0;
	n = children(p, &list, NULL);
	for (i = (int)n - 1; i >= 0 && !result; i--) {
		Window h = descend(list[i], depth);
		if (flag == GW_HWNDNEXT && !found) {
			found = list[i] == top;
			continue;
		}
		if (h && (flag == GW_HWNDFIRST || flag == GW_HWNDNEXT))
			result = h;
	}
	if (list)
		XFree(list);
	return result;
}

/* Virtual-key codes and the keys that give them. */
static const struct { int vk; KeySym sym; } keys[] = {
	{ 0x10, XK_Shift_L }, { 0x10, XK_Shift_R }, { 0x11, XK_Control_L }, { 0x11, XK_Control_R },
	{ 0x12, XK_Alt_L }, { 0x12, XK_Alt_R }, { 0xA0, XK_Shift_L }, { 0xA1, XK_Shift_R },
	{ 0xA2, XK_Control_L }, { 0xA3, XK_Control_R }, { 0xA4, XK_Alt_L }, { 0xA5, XK_Alt_R },
};

int GetKeyboardState(unsigned char *state)
{
	char map[32];
	unsigned int i;
	if (!open_display())
		return 0;
	memset(state, 0, 256);
	XQueryKeymap(dpy, map);
	for (i = 0; i < sizeof keys / sizeof keys[0]; i++) {
		KeyCode code = XKeysymToKeycode(dpy, keys[i].sym);
		if (code && (map[code / 8] & (1 << (code % 8))))
			state[keys[i].vk] = 0x80;
	}
	for (i = 0; i < 36; i++) {
		KeyCode code = XKeysymToKeycode(dpy, i < 10 ? XK_0 + i : XK_a + i - 10);
		if (code && (map[code / 8] & (1 << (code % 8))))
			state[i < 10 ? 0x30 + i : 0x41 + i - 10] = 0x80;
	}
	return 1;
}
