/* Stand-in for the 32-bit C runtime's operator new and delete, which can't be had here.
   Module keeps every pointer in a 32-bit slot, so each block is mapped below 4 GB. */
#define _GNU_SOURCE
#include <stddef.h>
#include <stdint.h>
#include <sys/mman.h>

#define BASE 0x10000000UL
#define TOP 0x100000000UL
#define STEP 0x10000UL /* a multiple of the page size on x86-64 and Arm64 */

static uintptr_t hint = BASE;

void *new(unsigned size)
{
    size_t length = sizeof(size_t) + size;

    for (uintptr_t tries = 0; tries < (TOP - BASE) / STEP; tries++, hint += STEP) {
        if (hint + length > TOP) hint = BASE;
        size_t *block = mmap((void *)hint, length, PROT_READ | PROT_WRITE,
                             MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        if (block == (void *)hint) {
            hint += (length + STEP - 1) / STEP * STEP;
            *block = length;
            return block + 1;
        }
        if (block != MAP_FAILED) munmap(block, length);
    }
    return NULL;
}

void delete(void *p)
{
    if (p) munmap((size_t *)p - 1, ((size_t *)p)[-1]);
}
