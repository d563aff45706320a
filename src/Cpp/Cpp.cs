using System;
using UnityEngine;

namespace Cpp
{
#region Callback delegates

internal delegate void delegate_V ();
internal delegate void delegate_V_B (bool a);
internal delegate void delegate_V_F (float a);
internal delegate void delegate_V_FFFF (float a, float b, float c, float d);
internal delegate void delegate_V_I (int a);
/// <summary>
/// The A is the pair b and bl: an IntPtr and the int length that goes with it.
/// </summary>
internal delegate void delegate_V_IA (int a, IntPtr b, int bl);
/// <summary>
/// Four A pairs follow the int, so there are nine parameters: b/bl, c/cl, d/dl and e/el.
/// </summary>
internal delegate void delegate_V_IAAAA (int a, IntPtr b, int bl, IntPtr c, int cl, IntPtr d, int dl, IntPtr e, int el);
/// <summary>
/// Two pointer/length pairs come first, then the v2, F, v2 tail: a Vector2, a float and a Vector2.
/// </summary>
internal delegate void delegate_V_IAAv2Fv2 (int a, IntPtr b, int bl, IntPtr c, int cl, Vector2 d, float e, Vector2 f);
internal delegate void delegate_V_IB (int a, bool b);
internal delegate void delegate_V_IBS (int a, bool b, String s);
internal delegate void delegate_V_IDDDIII (int a, double b, double c, double d, int e, int f, int g);
internal delegate void delegate_V_IDDDIv2Fv2 (int a, double b, double c, double d, int e, Vector2 f, float g, Vector2 h);
internal delegate void delegate_V_IFA (int a, float b, IntPtr c, int cl);
internal delegate void delegate_V_IFAv2Fv2 (int a, float b, IntPtr c, int cl, Vector2 d, float e, Vector2 f);
internal delegate void delegate_V_IFS (int a, float b, String c);
internal delegate void delegate_V_IFSv2Fv2 (int a, float b, String c, Vector2 d, float e, Vector2 f);
internal delegate void delegate_V_II (int a, int b);
internal delegate void delegate_V_III (int a, int b, int c);
internal delegate void delegate_V_IIIB (int a, int b, int c, bool d);
internal delegate void delegate_V_IIIIv3 (int a, int b, int c, int d, Vector3 e);
internal delegate void delegate_V_IIIS (int a, int b, int c, String d);
internal delegate void delegate_V_IIv3v3 (int a, int b, Vector3 c, Vector3 d);
internal delegate void delegate_V_IIv3v3II (int a, int b, Vector3 c, Vector3 d, int e, int f);
internal delegate void delegate_V_IIv3v3v3II (int a, int b, Vector3 c, Vector3 d, Vector3 e, int f, int g);
internal delegate void delegate_V_IS (int a, String b);
/// <summary>
/// The string b is followed by four pointer/length pairs, c/cl through f/fl.
/// </summary>
internal delegate void delegate_V_ISAAAA (int a, String b, IntPtr c, int cl, IntPtr d, int dl, IntPtr e, int el, IntPtr f, int fl);
internal delegate void delegate_V_ISSSS (int a, String b, String c, String d, String e);
internal delegate void delegate_V_ISSv2Fv2 (int a, String b, String c, Vector2 d, float e, Vector2 f);
internal delegate void delegate_V_Iv2 (int a, Vector2 b);
internal delegate void delegate_V_Iv2v2Fv2 (int a, Vector2 b, Vector2 c, float d, Vector2 e);
internal delegate void delegate_V_Iv3 (int a, Vector3 b);
internal delegate void delegate_V_Iv3D (int a, Vector3 b, double c);
internal delegate void delegate_V_Iv3Dv3 (int a, Vector3 b, double c, Vector3 d);
internal delegate void delegate_V_Iv3v2Fv2 (int a, Vector3 b, Vector2 c, float d, Vector2 e);
internal delegate void delegate_V_Iv3v3 (int a, Vector3 b, Vector3 c);
internal delegate void delegate_V_Iv3v3I (int a, Vector3 b, Vector3 c, int d);
internal delegate void delegate_V_P (IntPtr a);
/// <summary>
/// The leading P is a bare IntPtr with no length; the two A pairs after it each carry their own int
/// length.
/// </summary>
internal delegate void delegate_V_PAA (IntPtr a, IntPtr b, int bl, IntPtr c, int cl);
internal delegate void delegate_V_PB (IntPtr a, bool b);
internal delegate void delegate_V_PI (IntPtr a, int b);
internal delegate void delegate_V_Pv2 (IntPtr a, Vector2 b);
internal delegate void delegate_V_Pv3v3 (IntPtr a, Vector3 b, Vector3 c);
internal delegate void delegate_V_S (String a);
internal delegate void delegate_V_SI (String a, int b);
internal delegate void delegate_V_SIB (String a, int b, bool c);
internal delegate void delegate_V_SS (String a, String b);
internal delegate void delegate_V_SSS (String a, String b, String c);
internal delegate void delegate_V_Sv2FFS (String a, Vector2 b, float c, float d, String e);
/// <summary>
/// The name reads as String, Vector3, bool, bool, int.
/// </summary>
internal delegate void delegate_V_Sv3BBI (String a, Vector3 b, bool d, bool e, int f);
internal delegate void delegate_V_v2I (Vector2 a, int b);
/// <summary>
/// These are the only delegates that return a value. When several handlers are attached only the
/// last one's result is returned.
/// </summary>
internal delegate bool delegate_B ();
/// <summary>
/// The multi-letter prefix Bd marks ByteData as the return type, in place of the single-letter
/// return codes.
/// </summary>
internal delegate Zenderia.ByteData delegate_Bd_II (int a, int b);
internal delegate float delegate_F ();
internal delegate Vector3 delegate_v3_I (int a);
internal delegate Vector3 delegate_v3_v2 (Vector2 a);

#endregion
}
