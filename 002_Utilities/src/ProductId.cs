/*
 * Holds store product identifier strings as public static fields and looks one up by field name
 * through reflection, so callers can pass a name such as "ITEMPACK3" instead of the identifier
 * itself.
 */
using UnityEngine;
using System.Reflection;

public class ProductId {
    /// <summary>
    /// GetField matches a public field by exact, case-sensitive name; an unknown name gives a null
    /// FieldInfo and the GetValue call then throws NullReferenceException.
    /// </summary>
    public static string GetProductId(string tag)
    {
        FieldInfo fi = typeof(ProductId).GetField(tag);

        // The cast yields null for a field that is not a string, so asking for "INITPARAMS", a
        // string array, returns null.
        string retVal = fi.GetValue(null) as string;
        return retVal;
    }

    public static string[] INITPARAMS = {
        "YOUR_BASE64_LICENSE_KEY"
    };

    /// <summary>
    /// These fields are static but not readonly, so assigning one at run time changes what
    /// GetProductId returns for its name.
    /// </summary>
    public static string ITEMPACK1 = "com.weldetec.disassembly3d.itempack1";
    public static string ITEMPACK2 = "com.weldetec.disassembly3d.itempack2";
    public static string ITEMPACK3 = "com.weldetec.disassembly3d.itempack3";
    public static string ITEMPACK4 = "com.weldetec.disassembly3d.itempack4";
    public static string ITEMPACK5 = "com.weldetec.disassembly3d.itempack5";
    public static string ITEMPACK6 = "com.weldetec.disassembly3d.itempack6";
    public static string ITEMPACK7 = "com.weldetec.disassembly3d.itempack7";
    public static string ITEMPACK8 = "com.weldetec.disassembly3d.itempack8";
    public static string ITEMPACK9 = "com.weldetec.disassembly3d.itempack9";
    public static string ITEMPACK10 = "com.weldetec.disassembly3d.itempack10";
    public static string ITEMPACK11 = "com.weldetec.disassembly3d.itempack11";
    public static string ITEMPACK12 = "com.weldetec.disassembly3d.itempack12";
    public static string ITEMPACK13 = "com.weldetec.disassembly3d.itempack13";
    public static string ITEMPACK14 = "com.weldetec.disassembly3d.itempack14";
    public static string ITEMPACK15 = "com.weldetec.disassembly3d.itempack15";
    public static string ITEMPACK16 = "com.weldetec.disassembly3d.itempack16";

    public static string VALUEPACK1 = "com.weldetec.disassembly3d.valuepack1";
    public static string VALUEPACK2 = "com.weldetec.disassembly3d.valuepack2";
    public static string VALUEPACK3 = "com.weldetec.disassembly3d.valuepack3";
    public static string VALUEPACK4 = "com.weldetec.disassembly3d.valuepack4";
    public static string VALUEPACK5 = "com.weldetec.disassembly3d.valuepack5";

    public static string UNLOCKBOMB = "com.weldetec.disassembly3d.unlockbomb";
    public static string FULLLIFETIMEACCESS = "com.weldetec.disassembly3d.fulllifetimeaccess";

}
