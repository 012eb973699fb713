/*
 * Allocates 1024 aligned four-byte elements, checking 32-byte alignment and the int below the
 * block pointing 4 to 35 bytes lower.
 */
using Xunit;

public unsafe class MemoryTests
{
    [Fact]
    public void AlignedBlockRoundTrips()
    {
        void* block = Module1.AllocateElements(1024, 4, true);
        Assert.Equal(0, (int)block & 31);
        int raw = *(int*)((byte*)block - 4);
        Assert.InRange((int)block - raw, 4, 35);
        Module1.DeallocateElements(block, 1024, 4);
    }
}
