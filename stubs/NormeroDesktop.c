/* Stand-in for the Normero desktop client (NormeroDesktop.exe): it only waits until it is closed. */
#include <unistd.h>

int main(void)
{
    pause();
    return 0;
}
