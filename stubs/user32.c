/*
 * Stand-in for Windows' user32.dll (libuser32.so, found by Mono for DllImport("user32.dll")).
 * A window handle is the X window id of a Mono Windows Forms window; a message is posted to it as
 * an X ClientMessage of type _SWF_PostMessageAtom, which Mono's message loop hands to that window's
 * WndProc in whichever process owns it. WM_COPYDATA's struct and data are copied into a ring in a
 * shared memory object that every process loading this library maps at the same address, so the
 * receiver can read the pointer it gets. The address stays below 2^31: the values travel as 32 bits.
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define WM_COPYDATA 0x004A
#define SHARED_AT ((void *)0x60000000)
#define SLOTS 16
#define SLOT_SIZE 65536

typedef struct {
    intptr_t dwData;
    int cbData;
    uint16_t *lpData;
} COPYDATASTRUCT;

typedef struct {
    unsigned next;
    char slot[SLOTS][SLOT_SIZE];
} Ring;

/* Not static: where the process holds a second copy of this library (LD_PRELOAD names one file, Mono
   loads another beside the assembly), that copy's mapping fails and its code uses the first's ring. */
Ring *sharedRing;

__attribute__((constructor)) static void map_ring(void)
{
    int fd = shm_open("/user32-copydata", O_RDWR | O_CREAT, 0600);

    if (fd < 0)
        return;
    if (ftruncate(fd, sizeof(Ring)) == 0
        && mmap(SHARED_AT, sizeof(Ring), PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0) == SHARED_AT)
        sharedRing = SHARED_AT;
    close(fd);
}

int PostMessage(void *hwnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    Display *display = XOpenDisplay(NULL);
    XEvent ev;
    int sent;

    if (!display)
        return 0;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.window = (Window)hwnd;
    ev.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = (long)hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wParam;
    ev.xclient.data.l[3] = lParam;
    sent = XSendEvent(display, (Window)hwnd, False, NoEventMask, &ev) != 0;
    XCloseDisplay(display);
    return sent;
}

/* Posts rather than waits: it returns once the message is on its way. */
int SendMessage(void *hwnd, unsigned msg, intptr_t wParam, COPYDATASTRUCT *data)
{
    COPYDATASTRUCT *copy;
    size_t size;

    if (msg != WM_COPYDATA || !sharedRing)
        return 0;
    copy = (COPYDATASTRUCT *)sharedRing->slot[__atomic_fetch_add(&sharedRing->next, 1, __ATOMIC_SEQ_CST) % SLOTS];
    size = data->cbData;
    if (size > SLOT_SIZE - sizeof *copy - 2)
        size = SLOT_SIZE - sizeof *copy - 2;
    copy->dwData = data->dwData;
    copy->cbData = size;
    copy->lpData = (uint16_t *)(copy + 1);
    memcpy(copy->lpData, data->lpData, size);
    copy->lpData[size / 2] = 0;
    return PostMessage(hwnd, msg, wParam, (intptr_t)copy);
}
