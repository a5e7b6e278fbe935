/*
 * Integer ids used as indices into the sound manager's effect list.
 */
using UnityEngine;

public class Effects {
    public const int Back = 0;
    public const int Camera = 1;
    public const int Click = 2;
    public const int Click2 = 3;
    public const int Click3 = 4;
}
