/* Stand-in for msi.dll, Windows Installer's API, which Mono lacks. Reports a product as installed (5)
   when the stand-in msiexec has recorded it in $HOME/.msi-products, else as unknown (-1). */
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

int MsiQueryProductState(const unsigned short *product) {
  char code[64], path[4096]; int n = 0;
  const char *home = getenv("HOME");
  /* Product codes are ASCII GUIDs, so each UTF-16 unit narrows to one byte. */
  while (product[n] && n < 63) { code[n] = (char)product[n]; n++; }
  code[n] = 0;
  snprintf(path, sizeof path, "%s/.msi-products/%s", home ? home : "", code);
  return access(path, F_OK) == 0 ? 5 : -1;
}
