/*
 * Names the three kinds of board cell: Standart, Disabled and Diagonal.
 */
using UnityEngine;

public enum CellType
{
    Standart,
    Disabled,
    Diagonal
}
