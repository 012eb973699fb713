/*
 * Tests the wide string helpers on the std.wstring layout. A capacity word below 8 at offset 20
 * means the text is stored inline. The tests cover assigning, copying, moving, filling and
 * truncating, forward and reverse search returning uint.MaxValue when nothing matches, and
 * three-way comparison.
 */
using Xunit;
using static Native;

public unsafe class StringTests
{
    /// <summary>
    /// A capacity below 8 means the characters sit inside the object itself; Text reads the same
    /// word to choose where to read from.
    /// </summary>
    static bool Inline(std.wstring* s) => *(int*)((byte*)s + 20) < 8;

    [Fact]
    public void AssignKeepsShortTextInline()
    {
        // Seven characters still fit inline, but eight force a heap buffer.
        std.wstring* s = Str("1234567");
        Assert.True(Inline(s));
        Module1.StringAssign(s, W("12345678"));
        Assert.False(Inline(s));
        Assert.Equal("12345678", Text(s));
        Module1.AssignFromPointer((std.wstring*)s, W("ab"));
        Assert.Equal("ab", Text(s));
        Module1.AssignFromCString((std.wstring*)s, W(""));
        Assert.Equal("", Text(s));
        std.wstring* copy = Str("x");
        Module1.StringCopyAssign(copy, Str("a longer text"));
        Assert.Equal("a longer text", Text(copy));
        // Copy-assigning a string to itself must keep its text intact.
        Module1.StringCopyAssign(copy, copy);
        Assert.Equal("a longer text", Text(copy));
        Module1.SetStringLength((std.wstring*)copy, 3);
        Assert.Equal("a l", Text(copy));
        // Starting at index 1, two characters are overwritten, so "a l" becomes "a--".
        Module1.StringFillChars(copy, 1, 2, '-');
        Assert.Equal("a--", Text(copy));
        Module1.StringFillChars(copy, 0, 1, 'b');
        Assert.Equal("b--", Text(copy));
    }

    [Fact]
    public void MovesLeaveTheSourceEmpty()
    {
        foreach (string text in new[] { "short", "a heap string" })
        {
            // Both an inline and a heap source are moved. Each must end empty and inline again.
            std.wstring* source = Str(text), target = Str("old and long text");
            Module1.StringMoveAssign(target, source);
            Assert.Equal(text, Text(target));
            Assert.Equal("", Text(source));
            Assert.True(Inline(source));
            std.wstring* moved = Str("");
            Module1.MoveString((std.wstring*)moved, (std.wstring*)target);
            Assert.Equal(text, Text(moved));
            Assert.Equal("", Text(target));
        }
    }

    [Fact]
    public void FindsForwardAndBackward()
    {
        std.wstring* s = Str("0123456789");
        // The search starts at 2 and compares 3 characters, so "789" is found at 7, while "89a"
        // has no full match and yields uint.MaxValue.
        Assert.Equal(7u, Module1.StringFind(s, W("789"), 2, 3));
        Assert.Equal(uint.MaxValue, Module1.StringFind(s, W("89a"), 2, 3));
        Assert.Equal(1u, Module1.StringFind(Str("aab"), W("ab"), 0, 2));
        // An empty needle matches at the start position while that is at most the length of 10,
        // and fails at 11.
        Assert.Equal(10u, Module1.StringFind(s, W(""), 10, 0));
        Assert.Equal(uint.MaxValue, Module1.StringFind(s, W(""), 11, 0));
        Assert.Equal(7u, Module1.StringReverseFind(s, W("789"), 9, 3));
        Assert.Equal(0u, Module1.StringReverseFind(s, W("012"), 9, 3));
        Assert.Equal(uint.MaxValue, Module1.StringReverseFind(s, W("xyz"), 9, 3));
        // A needle longer than the whole string can't match. An empty needle searched from 50 is
        // clamped to the length, 10.
        Assert.Equal(uint.MaxValue, Module1.StringReverseFind(Str("ab"), W("abc"), 0, 3));
        Assert.Equal(10u, Module1.StringReverseFind(s, W(""), 50, 0));
        // Compares the given count of characters. 'a' is below 'b', giving -1. U+00E9 is above
        // 'a', giving 1. "ab" and "ac" are equal over one character, giving 0.
        Assert.Equal(-1, Module1.CompareChars(W("ab"), W("b"), 1));
        Assert.Equal(1, Module1.CompareChars(W("\u00e9"), W("a"), 1));
        Assert.Equal(0, Module1.CompareChars(W("ab"), W("ac"), 1));
        Assert.Equal(0, Module1.StringCompare(Str("same"), Str("same")));
        // When one text is a prefix of the other, the shorter one compares lower.
        Assert.Equal(-1, Module1.StringCompare(Str("abc"), Str("abcd")));
        Assert.Equal(1, Module1.StringCompare(Str("abd"), Str("abc")));
    }
}
