/*
 * Reads each x, y pair from the command line as a 16-byte vector, appends it to the list held by a
 * new crease pattern, then walks that list to print each vector's position, length and cross
 * product with the one before it. The list head is a node whose data isn't read, so both the
 * append and the walk go through the link word at offset 4.
 */
using System;
using System.Text;

//	コマンドラインの x y の組をベクトルとして展開図のリストに加え、その長さと外積を表示する。
unsafe class Example
{
    static double Number(string text)
    {
        fixed (byte* s = Encoding.UTF8.GetBytes(text + "\0")) return Module.atof((sbyte*)s);
    }

    static void Main(string[] args)
    {
        CreasePattern* cp = Module.CreasePatternNew();
        List* top = (List*)*(uint*)cp;
        Console.WriteLine($"sheet size {*(double*)((nint)cp + 8)}");

        // An odd last argument is skipped: with three arguments only i = 0 passes the test, so one
        // vector is made.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            // The vector's address goes into the node's first word, and the node is linked after
            // the current end, so vectors keep argument order.
            List* node = Module.listNew();
            *(uint*)node = (uint)Module.input((vector2d*)Module.@new(16), Number(args[i]), Number(args[i + 1]));
            *(uint*)((nint)Module.listEnd(top) + 4) = (uint)node;
        }

        // The shortest length starts at MaxValue so the first length always replaces it.
        double longest = 0, shortest = double.MaxValue;
        vector2d* previous = null;
        for (List* node = (List*)*(uint*)((nint)top + 4); node != null; node = (List*)*(uint*)((nint)node + 4))
        {
            vector2d* v = (vector2d*)*(uint*)node;
            double length = Module.abs(v);
            longest = Module.max(longest, length);
            shortest = Module.min(shortest, length);
            // listCount gives the 1-based position of v, so the third vector prints "vector 3".
            Console.WriteLine($"vector {Module.listCount(top, v)}: length {length}"
                + (previous == null ? "" : $", cross with previous {Module.cross(previous, v)}"));
            previous = v;
        }
        if (previous != null) Console.WriteLine($"longest {longest}, shortest {shortest}");

        Module.CreasePatternDestruct(cp);
    }
}
