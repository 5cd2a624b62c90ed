/*
 * Stand-in for winmm.dll under Mono on Linux: the multimedia timer calls timeSetEvent and
 * timeKillEvent. Each timer is a thread that calls the callback after the delay, once or
 * periodically, on a fixed schedule (CLOCK_MONOTONIC, absolute sleeps). Built by
 * Win32Native.targets into libwinmm.so; an assembly's .dll.config maps winmm.dll to it.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef void (*TimeProc)(unsigned int id, unsigned int msg, uintptr_t user, uintptr_t dw1, uintptr_t dw2);

#define TIME_PERIODIC 0x0001

typedef struct Timer {
    unsigned int id;
    unsigned int delay_ms;
    int periodic;
    TimeProc callback;
    uintptr_t user;
    int stop;
    pthread_t thread;
    pthread_cond_t wake;
    struct Timer *next;
} Timer;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Timer *timers;
static unsigned int last_id;

static void add_ms(struct timespec *t, unsigned int ms)
{
    t->tv_sec += ms / 1000;
    t->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (t->tv_nsec >= 1000000000L) {
        t->tv_sec++;
        t->tv_nsec -= 1000000000L;
    }
}

static void *run(void *arg)
{
    Timer *timer = arg;
    struct timespec due;
    clock_gettime(CLOCK_MONOTONIC, &due);
    add_ms(&due, timer->delay_ms);

    pthread_mutex_lock(&lock);
    for (;;) {
        while (!timer->stop && pthread_cond_timedwait(&timer->wake, &lock, &due) != ETIMEDOUT)
            ;
        if (timer->stop)
            break;
        pthread_mutex_unlock(&lock);
        timer->callback(timer->id, 0, timer->user, 0, 0);
        pthread_mutex_lock(&lock);
        if (!timer->periodic)
            break;
        /* The next tick keeps the schedule; ticks already missed are skipped. */
        struct timespec now;
        clock_gettime(CLOCK_MONOTONIC, &now);
        do
            add_ms(&due, timer->delay_ms ? timer->delay_ms : 1);
        while (due.tv_sec < now.tv_sec || (due.tv_sec == now.tv_sec && due.tv_nsec <= now.tv_nsec));
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

unsigned int timeSetEvent(unsigned int delay, unsigned int resolution, TimeProc callback, uintptr_t user, unsigned int flags)
{
    (void)resolution;
    if (callback == NULL)
        return 0;

    Timer *timer = calloc(1, sizeof(Timer));
    if (timer == NULL)
        return 0;
    timer->delay_ms = delay;
    timer->periodic = (flags & TIME_PERIODIC) != 0;
    timer->callback = callback;
    timer->user = user;

    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&timer->wake, &attr);
    pthread_condattr_destroy(&attr);

    pthread_mutex_lock(&lock);
    timer->id = ++last_id ? last_id : ++last_id;
    if (pthread_create(&timer->thread, NULL, run, timer) != 0) {
        pthread_mutex_unlock(&lock);
        pthread_cond_destroy(&timer->wake);
        free(timer);
        return 0;
    }
    timer->next = timers;
    timers = timer;
    pthread_mutex_unlock(&lock);
    return timer->id;
}

/* Stops the timer; unless called from its own callback, waits until a running callback ends. */
unsigned int timeKillEvent(unsigned int id)
{
    pthread_mutex_lock(&lock);
    Timer **link = &timers;
    while (*link != NULL && (*link)->id != id)
        link = &(*link)->next;
    Timer *timer = *link;
    if (timer == NULL) {
        pthread_mutex_unlock(&lock);
        return 97; /* MMSYSERR_INVALPARAM */
    }
    *link = timer->next;
    timer->stop = 1;
    pthread_cond_signal(&timer->wake);
    pthread_mutex_unlock(&lock);

    if (pthread_equal(timer->thread, pthread_self())) {
        pthread_detach(timer->thread);
        return 0; /* The thread ends after the callback returns; the timer is not freed. */
    }
    pthread_join(timer->thread, NULL);
    pthread_cond_destroy(&timer->wake);
    free(timer);
    return 0; /* TIMERR_NOERROR */
}
