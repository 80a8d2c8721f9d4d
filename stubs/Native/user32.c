/*
 * Stand-in for user32.dll: GetForegroundWindow, which src/FileDialogForWindows.cs passes as the
 * dialogs' owner. The program's one window is the text console, so the handle is that of the
 * calling process. Built by stubs/Native/Native.targets as libuser32.dll.so, the name
 * DllImport("user32.dll") probes for.
 */
#include <stdint.h>
#include <unistd.h>

void *GetForegroundWindow(void)
{
    return (void *)(intptr_t)getpid();
}
