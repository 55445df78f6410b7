/* Stand-in for the Windows console API of Kernel32.dll (not on Linux).
   .NET resolves DllImport("Kernel32") to libKernel32.so; the project's SetConsoleCtrlHandler
   call gets this function, which accepts the handler and reports success. */
int SetConsoleCtrlHandler(void* handler, int add)
{
    return 1;
}
