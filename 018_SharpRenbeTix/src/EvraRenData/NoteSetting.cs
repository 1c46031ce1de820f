using System;

namespace Sharp.RenbeTix.EvraRenData
{
/// <summary>
/// Empty settings holder kept as a serializable type.
/// </summary>
[Serializable]
internal class NoteSetting : DataDefinition
{
}

}
