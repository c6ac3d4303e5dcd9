using UnityEngine;
using LitJson;

/// <summary>
/// Refers to the currently logged in user
/// </summary>
public class AccountRecord : Record
{

}
