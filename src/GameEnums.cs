/*
 * Groups byte-backed enums: layers resolved through GameConfig.GetLayer, and symbol item kinds.
 */
using System;


[Serializable]
public class GameEnums
    {
        public enum Layers : byte
        {
            UI,
            Meshes,
            Default
        }

        public enum Symboltems : byte
        {
            Symbol,
            MagicWand,
            AllIn,
            Hint
        }
    }
