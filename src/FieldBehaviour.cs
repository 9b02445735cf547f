/*
 * Syncs a float from server to clients over UNet, while the int and string stay local. Writes go
 * through NetworkmyFloatField, which sets dirty bit 0, and OnSerialize and OnDeserialize must
 * write and read the same layout.
 */
using UnityEngine;
using OPS.AntiCheat.Attribute;
using UnityEngine.Networking;

public class FieldBehaviour : NetworkBehaviour
{
    #region Field

    [ProtectField]
    [SyncVar]
    public float myFloatField; // will be protected

    [ProtectField] // manual protect this field
    public int myIntField;

    [ProtectField]
    public string myStringField; // will be protected


    #endregion


    void MyMethod()
    {
        // Assigning through the property marks the value dirty, whereas writing myFloatField
        // directly would not be sent.
        NetworkmyFloatField = 1.1f;
        myIntField = 2;
        myStringField = "My Text";
    }

    #region UNetVersion

    void UNetVersion()
    {

    }

    public float NetworkmyFloatField
    {
        get
        {
            return myFloatField;
        }
        set
        {
            SetSyncVar(value, ref myFloatField, 1 << 0);
        }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(myFloatField);
            return true;
        }
        bool wroteSyncVar = false;
        if ((syncVarDirtyBits & 1) != 0)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(myFloatField);
        }
        // With nothing dirty, the mask is still written so the reader can always read it, and
        // returning false reports no change.
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(syncVarDirtyBits);
        }
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState == true)
        {
            myFloatField = reader.ReadSingle();
            return;
        }
        // For example, a mask of 1 means bit 0 is set, so a float follows.
        int dirty = (int)reader.ReadPackedUInt32();
        if ((dirty & 1) != 0)
        {
            myFloatField = reader.ReadSingle();
        }
    }

    #endregion
}
