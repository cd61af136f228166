using UnityEngine;

/// <summary>
/// This class declares no fields, properties or methods of its own.
/// </summary>
public class GeneralSharingiOSBridge
{
}
