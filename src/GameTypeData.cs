/*
 * Keeps game type records in one shared static collection, refreshed from JSON through Update and
 * searched by name or id. It also keeps one progress event per key, so listeners and progress
 * reports meet on the same event.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Events;

[System.Serializable]
public class DownloadProgress : UnityEvent<float> {}

public class GameTypeData {

    static Dictionary<string, DownloadProgress> DownloadEventMap = new Dictionary<string, DownloadProgress>();

    static public RecordCollection<GameTypeRecord> Collection = new RecordCollection<GameTypeRecord>();

    static public DownloadProgress onDownloadProgress( string game ) {
        // The event is created on first request, so either subscribing or reporting may come
        // first.
        if( !DownloadEventMap.ContainsKey( game ) ) {
            DownloadEventMap[ game ] = new DownloadProgress();
        }

        return DownloadEventMap[ game ];
    }

	static public void Update(JsonData data) {
		Collection.Update (data);
	}

    static public GameTypeRecord Get(string game) {
        GameTypeRecord type = Collection.FindByStringValue("name", game);
        if( type != null ) {
            return type;
        }

        return null;
    }

	static public GameTypeRecord Get(int id) {
        GameTypeRecord type = Collection.Find(id);

        return type;
    }

    static public void UpdateDownloadProgress( string bundle, float progress ) {
        onDownloadProgress( bundle ).Invoke( progress );
    }
}
