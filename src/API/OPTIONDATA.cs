/*
 * Defines a plain option id/value pair, and OPTIONDATA, a sequential Unicode-layout struct that
 * the native GetOptionUIData call fills with one option's metadata.
 */
using System.Runtime.InteropServices;

public struct OPTIONDATABASE {
    public int optionid;
    public int value;

    public OPTIONDATABASE(int optionid, int value) {
        this.optionid = optionid;
        this.value = value;
    }
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct OPTIONDATA {
    public int optionid;
    public int parentoptionid;
    public string name;
    public string type;
    public int min;
    public int max;
    public string select;
    public int value;
    public string groupname;
}
