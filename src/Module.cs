/*
 * Wraps native memory and C string and file routines, and builds a singly linked list from raw
 * 12-byte nodes, 2D vector helpers and a crease-pattern record on top of them. Each node holds a
 * data pointer at offset 0, the next pointer at offset 4 (both stored as 32-bit values) and an int
 * at offset 8. listNew creates a node, listEnd and listCount walk the next links, and listDestruct
 * frees the chain and its data. A crease pattern owns one list, which CreasePatternNew creates and
 * CreasePatternDestruct releases together with the record.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

unsafe class Module
{
    [DllImport("crt")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint size);

    [DllImport("crt")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe double atof(sbyte* str);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int atoi(sbyte* str);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int strcmp(sbyte* str1, sbyte* str2);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* strstr(sbyte* str, sbyte* search);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* fgets(sbyte* buf, int size, _iobuf* stream);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* gets(sbyte* buf);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern int getchar();

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int fclose(_iobuf* stream);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _iobuf* fopen(sbyte* fileName, sbyte* mode);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* strcat(sbyte* dest, sbyte* src);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* strncpy(sbyte* dest, sbyte* src, uint count);

    [DllImport("libc")]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint strlen(sbyte* str);

    //	空のリスト要素を作る。
    public static unsafe List* listNew()
    {
        // All three words are cleared, so the node has no data and no successor; listEnd and
        // listCount stop on that zero next link.
        List* l = (List*)@new(12u);

        *(int*)((nint)l + 8) = 0;
        *(int*)((nint)l + 4) = 0;
        *(int*)l = 0;

        return l;
    }

    //	末尾の要素を返す。
    public static unsafe List* listEnd(List* top)
    {
        List* next;

        // top must be non-null, and a single node is its own end.
        while ((next = (List*)*(uint*)((nint)top + 4)) != null)
        {
            top = next;
        }

        return top;
    }

    //	data に一致する要素までの要素数を数える。
    public static unsafe int listCount(List* top, void* data)
    {
        int n = 0;

        if (top != null)
        {
            // Returns 0 when the first node matches or top is null. When no node matches, the walk
            // runs off the end and returns the node count, e.g. 2 for a two-node list.
            while (*(uint*)top != (uint)data)
            {
                top = (List*)*(uint*)((nint)top + 4);
                n++;

                if (top == null) break;
            }
        }

        return n;
    }

    //	要素のデータを破棄し、リストを破棄する。
    public static unsafe int listDestruct(List* top)
    {
        List* next;

        // Each pass frees the current node, then the data of the next; the last node is freed below.
        while ((next = (List*)*(uint*)((nint)top + 4)) != null)
        {
            delete(top);
            top = next;
            // The first node is a sentinel head whose data slot is never freed; only nodes after
            // it have their data deleted.
            delete((void*)*(uint*)top);
        }

        // The loop leaves top on the last node, which is freed here; a one-node list skips the
        // loop and only frees itself.
        delete(top);

        return 0;
    }

    public static double max(double x, double y)
    {
        // Ties and NaN arguments fall through to y.
        if (x > y) return x;

        return y;
    }

    public static double min(double x, double y)
    {
        // As in max, ties and NaN arguments return y.
        if (x < y) return x;

        return y;
    }

    public static double abs(double x)
    {
        return System.Math.Abs(x);
    }

    //	外積を求める。
    public static unsafe double cross(vector2d* a, vector2d* b)
    {
        // Computes a.x*b.y - a.y*b.x. For a=(1,0) and b=(0,1) it gives 1, which is positive when b
        // turns counterclockwise from a.
        return *(double*)((nint)b + 8) * *(double*)a - *(double*)((nint)a + 8) * *(double*)b;
    }

    //	ベクトルの長さを求める。
    public static unsafe double abs(vector2d* a)
    {
        double x = *(double*)a;
        double y = *(double*)((nint)a + 8);

        // For (3,4) this gives 5.
        return System.Math.Sqrt(x * x + y * y);
    }

    //	座標を設定する。
    public static unsafe vector2d* input(vector2d* a, double x, double y)
    {
        *(double*)a = x;
        *(double*)((nint)a + 8) = y;

        // Returns a so the call can be nested inside another expression.
        return a;
    }

    //	何も出力しない。
    public static unsafe int bprint(sbyte* str)
    {
        return 0;
    }

    //	サイズを 400 に設定する。
    public static unsafe CreasePattern* CreasePatternNew()
    {
        // The 16 bytes hold the list pointer in the first four, padding, then the double size at
        // offset 8.
        CreasePattern* cp = (CreasePattern*)@new(16u);

        *(uint*)cp = (uint)listNew();
        *(double*)((nint)cp + 8) = 400;

        return cp;
    }

    public static unsafe void CreasePatternDestruct(CreasePattern* cp)
    {
        // The list and its data are freed before the record that points to it.
        listDestruct((List*)*(uint*)cp);

        delete(cp);
    }
}
