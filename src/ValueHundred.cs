/*
 * Value preset whose constructor sets both minimum and maximum to 100, leaving no range.
 */
using UnityEngine;

namespace Dream_Team_Mod;

[CreateAssetMenu(fileName = "Value - 100", menuName = "Phys Object/Value Preset 100", order = 1)]
public class ValueHundred : Value
{
    public ValueHundred()
    {
        this.valueMin = 100f;
        this.valueMax = 100f;
    }
}
