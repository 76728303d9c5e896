/*
 * Inspector asset holding SaveManager's format flags and password.
 */
using UnityEngine;

[CreateAssetMenu]
public class SaveManagerSettings : ScriptableObject
{
    public bool EncryptFiles = false;
    public bool CompressFiles = false;
    public string Password = string.Empty;
}
