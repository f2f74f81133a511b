/*
 * Stand-in for Windows' user32.dll and advapi32.dll: only the six functions that AutoRotate calls.
 * It keeps the auto-rotation state (tagAR_STATE flags) in memory instead of the registry, and
 * signals the .NET event armed by RegNotifyChangeKeyValue through a callback that the managed
 * part, Win32Stub.cs, registers.
 */
#include <pthread.h>
#include <stdint.h>

#define AR_DISABLED 0x1u
#define INPUT_KEYBOARD 1u
#define KEYEVENTF_KEYUP 0x2u
#define VK_LWIN 0x5B
#define VK_O 0x4F

typedef struct
{
    uint32_t type;
    union
    {
        struct { int32_t dx, dy, mouseData, dwFlags, time; void *dwExtraInfo; } mi;
        struct { uint16_t wVk, wScan; uint32_t dwFlags, time; void *dwExtraInfo; } ki;
    } iu;
} INPUT;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static uint32_t state = 0; /* AR_ENABLED */
static int lwinDown = 0;
static intptr_t nextKey = 0;
static intptr_t armedKey = 0;
static void *armedEvent = 0;
static int pending = 0;
static void (*setEvent)(void *) = 0;

/* Called once by the managed part, to register its function that sets a .NET wait handle. */
void Win32Stub_SetEventCallback(void (*callback)(void *))
{
    setEvent = callback;
}

/* With the lock held: a change signals the armed event once, or waits for the next one. */
static void setState(uint32_t value)
{
    if (value == state)
    {
        return;
    }
    state = value;
    if (armedEvent != 0)
    {
        setEvent(armedEvent);
        armedEvent = 0;
    }
    else
    {
        pending = 1;
    }
}

int GetAutoRotationState(uint32_t *value)
{
    pthread_mutex_lock(&lock);
    *value = state;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* user32 exports SetAutoRotation only by ordinal 2507; .NET on Linux looks up "#2507" as a name. */
__attribute__((visibility("hidden"))) int SetAutoRotation(int enable)
{
    pthread_mutex_lock(&lock);
    setState(enable ? (state & ~AR_DISABLED) : (state | AR_DISABLED));
    pthread_mutex_unlock(&lock);
    return 1;
}
__asm__(".globl \"#2507\"\n.set \"#2507\", SetAutoRotation");

/* Win+O, a key-down of O while the left Windows key is down, toggles the rotation lock. */
uint32_t SendInput(uint32_t count, const unsigned char *inputs, int32_t size)
{
    pthread_mutex_lock(&lock);
    for (uint32_t i = 0; i < count; i++)
    {
        const INPUT *input = (const INPUT *)(inputs + (intptr_t)i * size);
        if (input->type != INPUT_KEYBOARD)
        {
            continue;
        }
        int down = (input->iu.ki.dwFlags & KEYEVENTF_KEYUP) == 0;
        if (input->iu.ki.wVk == VK_LWIN)
        {
            lwinDown = down;
        }
        else if (input->iu.ki.wVk == VK_O && down && lwinDown)
        {
            setState(state ^ AR_DISABLED);
        }
    }
    pthread_mutex_unlock(&lock);
    return count;
}

int32_t RegOpenKeyEx(void *key, const uint16_t *subKey, uint32_t options, int32_t samDesired, intptr_t *result)
{
    pthread_mutex_lock(&lock);
    *result = ++nextKey;
    pthread_mutex_unlock(&lock);
    return 0;
}

int32_t RegNotifyChangeKeyValue(intptr_t key, int watchSubtree, uint32_t filter, void *event, int asynchronous)
{
    pthread_mutex_lock(&lock);
    if (pending)
    {
        pending = 0;
        setEvent(event);
    }
    else
    {
        armedKey = key;
        armedEvent = event;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}

/* A closed key's event is no longer signalled, as its owner may have freed it. */
int32_t RegCloseKey(intptr_t key)
{
    pthread_mutex_lock(&lock);
    if (armedKey == key)
    {
        armedEvent = 0;
    }
    pthread_mutex_unlock(&lock);
    return 0;
}
