/* Stand-in for the main application named by appName in update.ini: it records each start,
   with its process id, in app.log in its working folder and runs until it is closed. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    FILE *log = fopen("app.log", "a");
    if (log != NULL)
    {
        fprintf(log, "started %d\n", (int)getpid());
        fclose(log);
    }
    for (;;)
        pause();
}
