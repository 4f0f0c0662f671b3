/* Stand-in for the two Windows user32 calls Mono lacks: GetScrollPos (always 0) and SendMessageA (always 0). */

int GetScrollPos(int hwnd, int nBar)
{
    return 0;
}

int SendMessageA(void *hwnd, int wMsg, void *wParam, void *lParam)
{
    return 0;
}
