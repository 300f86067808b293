/*
 * Stand-in for FeaturesBridge.DLL, QuickBooks' native bridge, which the host
 * brings on Windows. Only the functions that Reg imports, doing the least that
 * lets Reg run outside QuickBooks.
 */
#include <stdio.h>

/* The installed QuickBooks' major version: names the registry key of the registration settings. */
int GetQBVersion(void)
{
    return 34;
}

/* QuickBooks keeps the value in its global cache; here it is printed. */
void SetValueGlobalCache(const char *ndvName, const char *value)
{
    printf("SetValueGlobalCache: %s = %s\n", ndvName, value);
    fflush(stdout);
}

/* Not a Spanish (BEL) edition. */
int IsBel(void)
{
    return 0;
}

/* No install date known. Mono frees a returned string, so anything else would have to be malloc'd. */
const char *GetQBInstallDate(void)
{
    return NULL;
}

/* No QuickBooks main window to own Reg's windows. */
void *GetQBMainWindow(void)
{
    return NULL;
}
