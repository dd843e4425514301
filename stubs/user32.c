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
static Atom wm_state;

static int open_display(void)
{
	if (!dpy && (dpy = XOpenDisplay(NULL)))
		wm_state = XInternAtom(dpy, "WM_STATE", False);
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

/* The window stacked on the root that holds w: a window manager's frame or the program's window. */
static Window frame_of(Window w)
{
	Window root = DefaultRootWindow(dpy), p;
	while (w && (p = parent_of(w)) != root)
		w = p;
	return w;
}

/* Whether w carries WM_STATE, which a window manager sets on the windows it manages. */
static int has_wm_state(Window w)
{
	Atom type = None;
	int format;
	unsigned long items, after;
	unsigned char *data = NULL;
	XGetWindowProperty(dpy, w, wm_state, 0, 0, False, AnyPropertyType, &type, &format, &items, &after,
		&data);
	if (data)
		XFree(data);
	return type != None;
}

/* The window in w (w itself or a descendant) that carries WM_STATE; 0 if there is none. */
static Window managed(Window w)
{
	Window *list, found = 0;
	unsigned int n;
	if (has_wm_state(w))
		return w;
	n = children(w, &list, NULL);
	while (n > 0 && !found)
		found = managed(list[--n]);
	if (list)
		XFree(list);
	return found;
}

/*
 * A window handle is the client window inside Mono's window, which is stacked on the root itself
 * or, under a window manager, is the managed window somewhere inside the manager's frame.
 */
static Window handle_in(Window frame)
{
	Window w = managed(frame);
	return descend(w ? w : frame, 1);
}

/*
 * An MDI child's window is stacked with its siblings inside the MDI client, each sibling holding
 * its handle one level down; the program's other windows are stacked on the root.
 */
unsigned long GetWindow(unsigned long hwnd, unsigned int flag)
{
	Window root, stack, top, *list, result = 0;
	int i, found = 0;
	unsigned int n;
	if (!hwnd || !open_display())
		return 0;
	root = DefaultRootWindow(dpy);
	top = parent_of(hwnd);
	stack = parent_of(top);
	if (!stack)
		return 0;
	if (stack == root || has_wm_state(top)) {
		stack = root;
		top = frame_of(hwnd);
	}
	n = children(stack, &list, NULL);
	for (i = (int)n - 1; i >= 0 && !result; i--) {
		if (flag == GW_HWNDNEXT && !found) {
			found = list[i] == top;
			continue;
		}
		if (flag == GW_HWNDFIRST || flag == GW_HWNDNEXT)
			result = stack == root ? handle_in(list[i]) : descend(list[i], 1);
	}
	if (list)
		XFree(list);
	return result;
}

/* Virtual-key codes of the shift and control keys (what MainMessageFilter reads) and their keys. */
static const struct { int vk; KeySym sym; } keys[] = {
	{ 0xA0, XK_Shift_L }, { 0xA1, XK_Shift_R }, { 0xA2, XK_Control_L }, { 0xA3, XK_Control_R },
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
	return 1;
}
