/*
 * Stand-in for the native speech engine (libPTTS.so, found by Mono for DllImport("PTTS.dll")).
 * It is no engine of its own: a voice folder names an espeak-ng voice in its file "voice", and
 * playing hands the text on to espeak-ng, which writes it into speech.wav in the working folder.
 * These machines have no sound device, so a wait as long as that audio stands in for playback.
 * Status goes to the window and message given to PTTS_PlayTTS through the user32 stand-in:
 * 1 started, 2 paused, 3 resumed, 4 ended (finished or stopped).
 */
#define _GNU_SOURCE
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

int PostMessage(void *hwnd, unsigned msg, intptr_t wParam, intptr_t lParam);

static char voice[64];
static pid_t child;
static pthread_t watcher;
static void *window;
static int message;

int PTTS_StopTTS(void);

int PTTS_Initialize(void)
{
    return 0;
}

int PTTS_UnInitialize(void)
{
    return PTTS_StopTTS();
}

int PTTS_LoadEngine(int language, const char *folder, int engine, int speaker)
{
    char path[4096];
    FILE *file;
    int read;

    snprintf(path, sizeof path, "%s/voice", folder);
    file = fopen(path, "r");
    if (!file)
        return -1;
    read = fscanf(file, "%63s", voice);
    fclose(file);
    return read == 1 ? 0 : -1;
}

int PTTS_UnLoadEngine(int engine)
{
    voice[0] = 0;
    return 0;
}

/* The child, in a process group of its own: espeak-ng writes speech.wav, then the child waits as
   long as that audio lasts, in steps that a pause (SIGSTOP) holds. Async-signal-safe calls only. */
static void speak(char **argv)
{
    struct timespec step = {0, 10000000};
    uint32_t bytesPerSecond = 0;
    long steps = 0;
    int status, fd;
    pid_t espeak;

    setpgid(0, 0);
    espeak = fork();
    if (espeak == 0) {
        execvp(argv[0], argv);
        _exit(127);
    }
    if (espeak < 0 || waitpid(espeak, &status, 0) < 0 || status != 0)
        _exit(1);
    fd = open("speech.wav", O_RDONLY);
    if (fd >= 0 && pread(fd, &bytesPerSecond, 4, 28) == 4 && bytesPerSecond)
        steps = (lseek(fd, 0, SEEK_END) - 44) * 100 / bytesPerSecond;
    close(fd);
    for (; steps > 0; steps--)
        nanosleep(&step, NULL);
    _exit(0);
}

static void *watch(void *pid)
{
    waitpid((pid_t)(intptr_t)pid, NULL, 0);
    PostMessage(window, message, 4, 0);
    return NULL;
}

/* The tag reads <speed="100"><volume="100"><pitch="50">: speed in percent of espeak-ng's 175 words
   a minute, volume as its amplitude, pitch as its pitch. */
int PTTS_PlayTTS(void *hwnd, int msg, const char *text, const char *tag, int engine, int speaker)
{
    int speed = 100, volume = 100, pitch = 50;
    char wordsPerMinute[16], amplitude[16], pitchArg[16];
    char *argv[] = {"espeak-ng", "-v", voice, "-s", wordsPerMinute, "-a", amplitude, "-p", pitchArg,
                    "-w", "speech.wav", (char *)text, NULL};

    if (!voice[0] || !text)
        return -1;
    PTTS_StopTTS();
    if (tag)
        sscanf(tag, "<speed=\"%d\"><volume=\"%d\"><pitch=\"%d\">", &speed, &volume, &pitch);
    snprintf(wordsPerMinute, sizeof wordsPerMinute, "%d", 175 * speed / 100);
    snprintf(amplitude, sizeof amplitude, "%d", volume);
    snprintf(pitchArg, sizeof pitchArg, "%d", pitch);
    window = hwnd;
    message = msg;
    child = fork();
    if (child == 0)
        speak(argv);
    if (child < 0)
        return child = 0, -1;
    setpgid(child, child);
    PostMessage(hwnd, msg, 1, 0);
    pthread_create(&watcher, NULL, watch, (void *)(intptr_t)child);
    return 0;
}

int PTTS_StopTTS(void)
{
    if (child) {
        kill(-child, SIGKILL);
        pthread_join(watcher, NULL);
        child = 0;
    }
    return 0;
}

/* Sends sig to the speech in progress and posts status: 2 on a pause, 3 on a resume. */
static int signalSpeech(int sig, intptr_t status)
{
    if (!child || kill(-child, sig) != 0)
        return -1;
    PostMessage(window, message, status, 0);
    return 0;
}

int PTTS_PauseTTS(void)
{
    return signalSpeech(SIGSTOP, 2);
}

int PTTS_RestartTTS(void)
{
    return signalSpeech(SIGCONT, 3);
}
