/* Stand-in for user32.dll (Windows window functions): no window of the point-of-sale programs
 * exists here, so FindWindow finds nothing (0), GetClassName copies no name (0) and PostMessage
 * posts nothing (0). The A and W names are exported as well. */
#include <stdint.h>

intptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpClassName, (void)lpWindowName;
    return 0;
}

int GetClassName(intptr_t hwnd, char *lpClassName, int nMaxCount)
{
    (void)hwnd;
    if (lpClassName && nMaxCount > 0)
        lpClassName[0] = 0;
    return 0;
}

intptr_t PostMessage(intptr_t hWnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    (void)hWnd, (void)msg, (void)wParam, (void)lParam;
    return 0;
}

intptr_t FindWindowA(const char *c, const char *w) { return FindWindow(c, w); }
intptr_t FindWindowW(const void *c, const void *w) { (void)c, (void)w; return 0; }
int GetClassNameA(intptr_t h, char *b, int n) { return GetClassName(h, b, n); }
int GetClassNameW(intptr_t h, uint16_t *b, int n) { if (b && n > 0) b[0] = 0; (void)h; return 0; }
intptr_t PostMessageA(intptr_t h, unsigned m, intptr_t w, intptr_t l) { return PostMessage(h, m, w, l); }
intptr_t PostMessageW(intptr_t h, unsigned m, intptr_t w, intptr_t l) { return PostMessage(h, m, w, l); }
