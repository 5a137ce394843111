/*
 * Two level-creator action kinds; Nothing is 0, so it is the default.
 */
using UnityEngine;

namespace LevelCreator
{
    public enum ActionType
    {
        Nothing,
        RotateObject
    }
}
