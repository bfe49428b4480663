/*
 * Checks Module's list, crease pattern, vector, scalar and string and file helpers with xUnit.
 * Append builds lists the same way Example does. Mapped probes whether a block's page is still
 * mapped, so the tests can tell which blocks a destructor freed. Pointers are read and written as
 * 32-bit words at offsets 0 and 4.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

public unsafe class ModuleTests
{
    /// <summary>
    /// Returns the new node so a test can compare it with what listEnd reports.
    /// </summary>
    static List* Append(List* top, void* data)
    {
        List* node = Module.listNew();
        *(uint*)node = (uint)data;
        *(uint*)((nint)Module.listEnd(top) + 4) = (uint)node;
        return node;
    }

    [DllImport("libc")]
    static extern int msync(void* address, nuint length, int flags);

    // msync fails on a page that is no longer mapped; each block from new starts its own page.
    static bool Mapped(void* p) => msync((void*)((nint)p & ~0xFFF), 1, 0) == 0;

    [Fact]
    public void ListFindsEndCountsAndDestructs()
    {
        List* top = Module.listNew();
        void* a = Module.@new(8), b = Module.@new(8), c = Module.@new(8);
        List* first = Append(top, a), second = Append(top, b), last = Append(top, c);

        Assert.True(Module.listEnd(top) == last);
        Assert.Equal(1, Module.listCount(top, a));
        Assert.Equal(2, Module.listCount(top, b));
        Assert.Equal(3, Module.listCount(top, c));
        // A pointer that no node holds counts one past the last node: 4 for three nodes.
        Assert.Equal(4, Module.listCount(top, (void*)12345));
        Assert.Equal(0, Module.listCount(null, a));
        Assert.True(Mapped(first) && Mapped(a));
        // listDestruct returns 0 and unmaps the head, every node and every data block, so data
        // must come from new.
        Assert.Equal(0, Module.listDestruct(top));
        foreach (nint freed in new[] { (nint)top, (nint)first, (nint)second, (nint)last, (nint)a, (nint)b, (nint)c })
            Assert.False(Mapped((void*)freed));
    }

    [Fact]
    public void CreasePatternHoldsSizeAndList()
    {
        CreasePattern* cp = Module.CreasePatternNew();
        // The list pointer is the first word of the pattern, and the size is a double at offset 8.
        List* top = (List*)*(uint*)cp;

        Assert.Equal(400, *(double*)((nint)cp + 8));
        // A new pattern's list is only its head, so listEnd returns the head itself.
        Assert.True(Module.listEnd(top) == top);

        Append(top, Module.@new(16));
        Append(top, Module.@new(16));
        Module.CreasePatternDestruct(cp);
    }

    [Fact]
    public void VectorsSetCrossAndMeasure()
    {
        vector2d a, b;
        Assert.True(Module.input(&a, 1, 0) == &a);
        Module.input(&b, 0, 1);

        // cross(a, b) is ax·by − ay·bx: (1,0)×(0,1) gives 1, and swapping the vectors gives −1.
        Assert.Equal(1, Module.cross(&a, &b));
        Assert.Equal(-1, Module.cross(&b, &a));
        // (3, 4) has length √(9 + 16) = 5.
        Assert.Equal(5, Module.abs(Module.input(&a, 3, 4)));
    }

    [Fact]
    public void ScalarHelpersAndBprint()
    {
        Assert.Equal(2, Module.max(1, 2));
        Assert.Equal(2, Module.max(2, 1));
        Assert.Equal(1, Module.min(1, 2));
        Assert.Equal(1, Module.min(2, 1));
        Assert.Equal(3, Module.abs(-3.0));
        fixed (byte* s = "text\0"u8) Assert.Equal(0, Module.bprint((sbyte*)s));
    }

    [Fact]
    public void CRuntimeStrings()
    {
        sbyte* buf = stackalloc sbyte[32];
        fixed (byte* number = "2.5\0"u8, integer = "42\0"u8, abc = "abc\0"u8, abd = "abd\0"u8, bc = "bc\0"u8, de = "de\0"u8)
        {
            Assert.Equal(2.5, Module.atof((sbyte*)number));
            Assert.Equal(42, Module.atoi((sbyte*)integer));
            Assert.Equal(3u, Module.strlen((sbyte*)abc));
            Assert.Equal(0, Module.strcmp((sbyte*)abc, (sbyte*)abc));
            Assert.True(Module.strcmp((sbyte*)abc, (sbyte*)abd) < 0);
            // strstr points into the haystack where the match starts, here one byte past "abc".
            Assert.True(Module.strstr((sbyte*)abc, (sbyte*)bc) == (sbyte*)abc + 1);
            Assert.True(Module.strstr((sbyte*)abc, (sbyte*)de) == null);

            // strncpy with n = 2 copies "ab" without a terminator, so buf[2] is zeroed first to
            // let strcat find the end.
            buf[2] = 0;
            Module.strncpy(buf, (sbyte*)abc, 2);
            Module.strcat(buf, (sbyte*)de);
            Assert.Equal("abde", new string(buf));
        }
    }

    [Fact]
    public void CRuntimeFiles()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "first\nsecond\n");
        sbyte* line = stackalloc sbyte[32];
        fixed (byte* name = Encoding.UTF8.GetBytes(path + "\0"), missing = Encoding.UTF8.GetBytes(path + ".missing\0"), mode = "r\0"u8)
        {
            _iobuf* file = Module.fopen((sbyte*)name, (sbyte*)mode);
            Assert.True(file != null);
            // fgets keeps the newline and returns the buffer it filled.
            Assert.True(Module.fgets(line, 32, file) == line);
            Assert.Equal("first\n", new string(line));
            Module.fgets(line, 32, file);
            Assert.Equal("second\n", new string(line));
            Assert.Equal(0, Module.fclose(file));

            Assert.True(Module.fopen((sbyte*)missing, (sbyte*)mode) == null);
        }
        File.Delete(path);
    }
}
