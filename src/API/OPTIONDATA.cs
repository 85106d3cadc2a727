public struct OPTIONDATABASE {
    public int optionid;
    public int value;

    public OPTIONDATABASE(int optionid, int value) {
        this.optionid = optionid;
        this.value = value;
    }
}
