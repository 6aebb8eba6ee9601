using UnityEngine;
using Mono.Data.Sqlite;

/// <summary>
/// Empty component; it declares no fields or methods.
/// </summary>
public partial class dbinitialization : MonoBehaviour {
}
