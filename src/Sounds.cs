/*
 * Integer ids used as indices into the sound manager's sound list. Intro through Stickers_Title (0
 * to 23) are localized voice clips. Background_Music must stay 24, one past the last voice id,
 * because the music source is appended right after the voice clips and one language change
 * destroys only the first 24 entries.
 */
using UnityEngine;

public class Sounds {
    public const int Intro = 0;
    public const int Profile_Choose = 1;
    public const int Profile_Name = 2;
    public const int Profile_Picture = 3;
    public const int Profile_Complete = 4;
    public const int Profile_Photo = 5;
    public const int Profile_Photo_Cofirm = 6;
    public const int Camera_Roll = 7;
    public const int Game_Again = 8;
    public const int Game_NextActivity = 9;
    public const int Game_Quit = 10;
    public const int Game_Sticker = 11;
    public const int Game_TryAgain = 12;
    public const int Menu_Help = 13;
    public const int Pack_Menu_Intro = 14;
    public const int Pin_Unlock = 15;
    public const int Pin_Unlock_Pack = 16;
    public const int Stickers_Collected = 17;
    public const int Stickers_Exit = 18;
    public const int Stickers_Help1 = 19;
    public const int Stickers_Help2 = 20;
    public const int Stickers_Intro2 = 21;
    public const int Stickers_Locked = 22;
    public const int Stickers_Title = 23;
    public const int Background_Music = 24;
}
