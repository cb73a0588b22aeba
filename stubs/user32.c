/* Stand-in for user32.dll, Windows' window manager, which Mono lacks: ThemeForm's caption calls
   these two to let Windows drag the window. Here they do nothing, so the window does not move. */
int ReleaseCapture(void) { return 1; }
void *SendMessage(void *window, int message, void *w, void *l) { return 0; }
