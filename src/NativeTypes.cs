using System.Runtime.InteropServices;

//	リストの要素: データ、次の要素、三つ目のポインタ。
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct List
{
}

//	二次元ベクトル: x と y。
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct vector2d
{
}

//	展開図: リストと用紙のサイズ。
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CreasePattern
{
}

//	C ランタイムの FILE。
internal struct _iobuf
{
}
