/*
 * Player condition categories: health, locomotion and teammates.
 */
using UnityEngine;

namespace DynamicMusic.Managers.PlayerConditions
{
    public enum  ePlayerCondition
    {
        Health,
        Locomotion,
        Teammates
    }
}
