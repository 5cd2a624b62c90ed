/*
 * Stand-in for kernel32.dll under Mono on Linux, for the calls the project makes:
 * QueryPerformanceCounter/QueryPerformanceFrequency read CLOCK_MONOTONIC in nanoseconds;
 * SetThreadExecutionState keeps the requested state (there is no power manager to tell) and
 * returns the previous one, as Windows does. Built by Win32Native.targets into libkernel32.so;
 * an assembly's .dll.config maps kernel32.dll to it.
 */
#include <stdint.h>
#include <time.h>

#define ES_CONTINUOUS 0x80000000u

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    if (count == NULL || clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (int64_t)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    if (frequency == NULL)
        return 0;
    *frequency = 1000000000LL;
    return 1;
}

static uint32_t execution_state = ES_CONTINUOUS;

uint32_t SetThreadExecutionState(uint32_t flags)
{
    uint32_t previous = __atomic_load_n(&execution_state, __ATOMIC_SEQ_CST);
    /* Only a continuous request changes the state that lasts; others apply once. */
    if (flags & ES_CONTINUOUS)
        __atomic_store_n(&execution_state, flags, __ATOMIC_SEQ_CST);
    return previous;
}
