/*
 * Stand-in for Windows' winmm.dll (libwinmm.so, found by Mono for DllImport("winmm.dll")):
 * waveOutGetNumDevs counts the playback devices that ALSA lists, 0 where it lists none.
 */
#include <stdio.h>
#include <string.h>

unsigned waveOutGetNumDevs(void)
{
    FILE *pcm = fopen("/proc/asound/pcm", "r");
    char line[512];
    unsigned count = 0;

    if (!pcm)
        return 0;
    while (fgets(line, sizeof line, pcm))
        if (strstr(line, ": playback "))
            count++;
    fclose(pcm);
    return count;
}
