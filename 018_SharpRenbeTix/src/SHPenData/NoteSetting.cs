/*
 * Empty note-settings type that inherits cloning and size reporting from DataDefinition.
 */
using System;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class NoteSetting : DataDefinition
{
}

}
