/*
 * Stand-in for Windows' user32.dll under Mono: the caret calls that the program makes.
 * There is no Windows caret here, so both only report success.
 */
int ShowCaret(void *hWnd)
{
    (void)hWnd;
    return 1;
}

int HideCaret(void *hWnd)
{
    (void)hWnd;
    return 1;
}
