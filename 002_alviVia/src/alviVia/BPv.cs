/*
 * Static byte tables shared across the library; BPr writes j as its four default bytes when its
 * self-signature is empty.
 */
namespace alviVia {
internal sealed class BPv {
public BPv(){
}
/// <summary>
/// These fields are public and writable, so an element changed anywhere is seen by every class that
/// reads that table.
/// </summary>
public static byte[] R = new byte[]{2, 8, 9, 10, 11, 1, 3};
public static byte[] D = new byte[]{8, 9, 10, 2};
public static byte[] H = new byte[]{1, 16, 17, 19, 22};
public static byte[] i = new byte[]{1, 17, 19};
public static byte[] g = new byte[]{3, 2, 9, 8, 7, 4, 10, 1};
public static byte[] W = new byte[]{2, 9, 8, 7};
public static byte[] j = new byte[]{1, 2, 3, 0};
public static byte[] y = new byte[]{42, 134, 72, 206, 61, 3, 1, 7};
public static byte[] b = new byte[]{43, 129, 4, 0, 34};
public static byte[] F = new byte[]{43, 129, 4, 0, 35};
public static byte[] m = new byte[]{43, 129, 4, 0, 10};
public static byte[] U = new byte[]{43, 6, 1, 4, 1, 218, 71, 15, 1};
public static byte[] x = new byte[]{43, 6, 1, 4, 1, 151, 85, 1, 5, 1};
public static byte[] s = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 7};
public static byte[] l = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 11};
public static byte[] E = new byte[]{43, 36, 3, 3, 2, 8, 1, 1, 13};
}
}
