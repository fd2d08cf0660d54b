/* Stand-in for the two user32.dll entry points that Common.CommonClass.ClickMove calls under
 * Mono on Linux. The window manager is the host here, so the press is not handed on:
 * ReleaseCapture succeeds and SendMessage answers 0, and the window does not move. */

int ReleaseCapture(void)
{
    return 1;
}

long SendMessage(void *hwnd, int msg, int wparam, int lparam)
{
    (void)hwnd;
    (void)msg;
    (void)wparam;
    (void)lparam;
    return 0;
}
