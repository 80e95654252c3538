/*
 * Nests serializable dictionary types; LayersDictionary maps layer enum values to Unity layer
 * names.
 */
using System;

public class GameDictionaries
    {
        [Serializable]
        public class LayersDictionary : SerializableDictionary<GameEnums.Layers, string> { }
    }
