/* Stand-in for Windows' user32.dll, built as libuser32.so, which Mono loads for DllImport("user32.dll"): the low-level
   keyboard hook calls that KeyboardHookObserver makes, and keybd_event, the call that synthesizes a key press and, as on
   Windows, passes it through the installed low-level hooks (WM_KEYDOWN/WM_KEYUP with a KBDLLHOOKSTRUCT). There is no
   real keyboard here. */
#include <stdint.h>
#include <time.h>

#define WH_KEYBOARD_LL 13
#define WM_KEYDOWN 0x0100
#define WM_KEYUP 0x0101
#define KEYEVENTF_KEYUP 0x0002
#define LLKHF_UP 0x80
#define MAX_HOOKS 16

typedef intptr_t (*HOOKPROC)(int nCode, uintptr_t wParam, intptr_t lParam);

typedef struct {
    uint32_t vkCode, scanCode, flags, time;
    uintptr_t dwExtraInfo;
} KBDLLHOOKSTRUCT;

/* Slot i holds the hook whose handle is i + 1; the hook in the highest slot is called first. */
static HOOKPROC hooks[MAX_HOOKS];

void *SetWindowsHookEx(int idHook, HOOKPROC lpfn, void *hMod, uint32_t dwThreadId) {
    if (idHook != WH_KEYBOARD_LL || !lpfn) return 0;
    for (int i = 0; i < MAX_HOOKS; i++)
        if (!hooks[i]) { hooks[i] = lpfn; return (void *)(intptr_t)(i + 1); }
    return 0;
}

int UnhookWindowsHookEx(void *hhk) {
    intptr_t i = (intptr_t)hhk - 1;
    if (i < 0 || i >= MAX_HOOKS || !hooks[i]) return 0;
    hooks[i] = 0;
    return 1;
}

static intptr_t call_hooks_from(intptr_t slot, int nCode, uintptr_t wParam, intptr_t lParam) {
    for (; slot >= 0; slot--)
        if (hooks[slot]) return hooks[slot](nCode, wParam, lParam);
    return 0;
}

intptr_t CallNextHookEx(void *hhk, int nCode, uintptr_t wParam, intptr_t lParam) {
    return call_hooks_from((intptr_t)hhk - 2, nCode, wParam, lParam);
}

void keybd_event(uint8_t bVk, uint8_t bScan, uint32_t dwFlags, uintptr_t dwExtraInfo) {
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    int up = (dwFlags & KEYEVENTF_KEYUP) != 0;
    KBDLLHOOKSTRUCT info = { bVk, bScan, up ? LLKHF_UP : 0, (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000), dwExtraInfo };
    call_hooks_from(MAX_HOOKS - 1, 0, up ? WM_KEYUP : WM_KEYDOWN, (intptr_t)&info);
}
