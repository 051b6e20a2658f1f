/*
 * Holds a string and a flag. The two-argument constructor copies the flag into both boolean
 * fields.
 */
using AlreNor;
using UnityEngine;

class MyClass{
    public string test;
    public bool boolTest = false;
    private bool _boolTest = false;
    public MyClass() { }
    public MyClass(bool boolTest,string test)
    {
        this.boolTest = boolTest;
        this._boolTest = boolTest;
        this.test = test;
    }
}
