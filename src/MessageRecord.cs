/*
 * Message record built empty or from JSON; isSent checks whether its sender_id equals the ID held
 * for AccountRecord by SingletonRecordData.
 */
using UnityEngine;
using LitJson;

public class MessageRecord : Record
{

    public MessageRecord()
        : base()
    {
    }

    public MessageRecord(JsonData data)
        : base()
    {
        Update(data);
    }

    public bool isSent
    {
        get
        {
            return (GetInteger("sender_id") == SingletonRecordData<AccountRecord>.ID);
        }
    }


    protected override string model
    {
        get { return "message"; }
    }
}
