/*
 * Pairs plist text with its atlas texture; Serializable so it can be stored as a field of a Unity
 * component.
 */
using System;
using UnityEngine;

namespace SpriteLib
{
    [Serializable]
    public class SheetPair {
        public TextAsset Psheet;
        public Texture2D Texture;
    }

}
