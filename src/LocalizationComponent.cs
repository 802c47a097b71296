/*
 * Holds two serialized string arrays, Keys and Values, with no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class  LocalizationComponent : BaseComponent {

    public string[] Keys;
    public string[] Values;
}
