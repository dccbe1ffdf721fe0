/*
 * An empty DataCategory subclass, created as an editor asset and marked with the "gameModes" game
 * data type.
 */
using System;
using UnityEngine;

namespace BelnoTor
{
    [Serializable]
    [CreateAssetMenu(menuName = "Rise of Industry/UI/New Game Options/Game Mode")]
    [SavegameGameDataObject(gameDataType = "gameModes")]
    public class GameMode : DataCategory
    { }
}
