/*
 * One formation slot: a unit name and its position.
 */
using System;
using UnityEngine;

[Serializable]
public class FormationUnitElement
{
    public string Name;
    public Vector3 Position;

    public FormationUnitElement()
    {
    }
}
