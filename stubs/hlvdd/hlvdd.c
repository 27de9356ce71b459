/*
 * STAND-IN for HLVDD.DLL, the Hardlock device's native library, which can't be had here. It holds
 * only the four functions that Hardlock.cs calls and answers them from the text file named by the
 * environment variable HLVDD_KEY_FILE (no variable or no file: no Hardlock attached). Each line of
 * the file is one attached key: module address, "local" or "server", port number (0 for USB, hex
 * with 0x) and RUS licence id; a line starting with # is a comment. See stubs/hlvdd/hardlocks.txt.
 * Built by VisionDongleFinder's build with gcc -shared into hlvdd.dll beside the exe.
 */
#include <stdio.h>
#include <stdlib.h>

#define STATUS_OK         0
#define STATUS_NO_DONGLE  8
#define STATUS_NOT_LOGGED 9

static int g_bLoggedIn = 0;
static unsigned short g_usPort = 0;
static int g_nRusId = 0;

/* access: 1 local, 2 network, 3 either */
unsigned short HL_LOGIN(unsigned short modad, unsigned short access, unsigned char *refkey, unsigned char *verkey)
{
  const char *path = getenv("HLVDD_KEY_FILE");
  FILE *file;
  char line[256], where[32];
  unsigned int address, port;
  int rusid;

  (void)refkey;
  (void)verkey;
  g_bLoggedIn = 0;
  if (path == NULL || (file = fopen(path, "r")) == NULL)
    return STATUS_NO_DONGLE;

  while (fgets(line, sizeof line, file) != NULL)
  {
    if (line[0] == '#' || sscanf(line, "%u %31s %i %i", &address, where, &port, &rusid) != 4)
      continue;
    if (address != modad)
      continue;
    if (((access & 1) && where[0] == 'l') || ((access & 2) && where[0] == 's'))
    {
      g_bLoggedIn = 1;
      g_usPort = (unsigned short)port;
      g_nRusId = rusid;
      break;
    }
  }
  fclose(file);
  return g_bLoggedIn ? STATUS_OK : STATUS_NO_DONGLE;
}

unsigned short HL_LOGOUT(void)
{
  if (!g_bLoggedIn)
    return STATUS_NOT_LOGGED;
  g_bLoggedIn = 0;
  return STATUS_OK;
}

unsigned short HL_PORTINF(void)
{
  return g_bLoggedIn ? g_usPort : 0;
}

unsigned short HLM_ISRUSHL(int *rusid)
{
  if (!g_bLoggedIn)
    return STATUS_NOT_LOGGED;
  *rusid = g_nRusId;
  return STATUS_OK;
}
