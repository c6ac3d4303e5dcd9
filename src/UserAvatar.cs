/*
 * Puts an avatar sprite on a SpriteRenderer or UI Image from a path string. AvatarType sorts paths
 * by prefix: local ones load from Resources, and web URLs are downloaded with BestHTTP, made into
 * sprites and cached with a scale ratio in three static maps keyed by path. Set tries the cache
 * and Resources first and only on a miss starts a download, whose callback fills the target later
 * if it still exists.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP;
using BaseData;
using System;

public class UserAvatar : MonoBehaviour {
  /// <summary>
  /// Only downloaded sprites enter these maps; local sprites are loaded from Resources on each
  /// call.
  /// </summary>
  static Dictionary<string, Sprite> SpriteMap = new Dictionary<string, Sprite>();
  static Dictionary<string, string> SpriteTypeMap = new Dictionary<string, string>();
  static Dictionary<string, float> SpriteRatioMap = new Dictionary<string, float>();

  public static void Set(SpriteRenderer spriteRenderer, string avatarPath) {
    if (spriteRenderer == null) {
      return;
    }

    Sprite sprite = GetSpirteFromLocal(avatarPath);
    if (sprite != null) {
      spriteRenderer.sprite = sprite;
      // Only cached web sprites get their scale re-applied; a local sprite leaves the scale as it
      // was.
      if (SpriteTypeMap.ContainsKey(avatarPath) && SpriteTypeMap[avatarPath] == "web") {
        float ratio = SpriteRatioMap[avatarPath];
        spriteRenderer.transform.localScale = new Vector3(ratio, ratio, ratio);
      }
    } else {
      GetSpirteFromWeb(avatarPath, (Sprite webSprite, float ratio) => {
        // Unity's null check here also catches a renderer destroyed before the download finished.
        if (spriteRenderer != null) {
          spriteRenderer.sprite = webSprite;
          spriteRenderer.transform.localScale = new Vector3(ratio, ratio, ratio);
        }
      });
    }
  }

  public static void Set(UnityEngine.UI.Image image, string avatarPath) {
    if (image == null) {
      return;
    }
    
    Sprite sprite = GetSpirteFromLocal(avatarPath);
    if (sprite != null) {
      image.sprite = sprite;
    } else {
      // The placeholder stays if the path is not a web URL or the download fails.
      image.sprite = Resources.Load<Sprite>("UnknownAvatar");
      GetSpirteFromWeb(avatarPath, (Sprite webSprite, float ratio) => {
        if (image != null) {
          image.sprite = webSprite;
        }
      });
    }
  }

  static Sprite GetSpirteFromLocal(string path) {
    if (SpriteMap.ContainsKey(path)) {
      return SpriteMap[path];
    }

    if (AvatarType(path) == "local") {
      // Resources.Load returns null for an unknown name, which sends Set on to the web path.
      return Resources.Load<Sprite>(path.Equals("N/A") ? "m001" : path);
    }
    return null;
  }

  static void GetSpirteFromWeb(string path, Action<Sprite, float> handler) {
      // Only web paths are downloaded; any other path that has no local sprite keeps what is shown.
      if (AvatarType(path) != "web") {
        return;
      }
      HTTPRequest request = new HTTPRequest(
        new Uri(path),
        (req, response) => {
          // A null response, such as after a connection failure, or an error status is ignored,
          // and nothing is cached.
          if (response != null && response.IsSuccess) {
            Texture2D webTexture = response.DataAsTexture2D;
            Sprite newSprite = Sprite.Create(webTexture, new Rect(0, 0, webTexture.width, webTexture.height), new Vector2(0.5f, 0.5f));
            // A 200 px wide texture gives 0.5: at Sprite.Create's default 100 pixels per unit the
            // sprite is 2 units wide, scaled to 1.
            float ratio = 100f / webTexture.width;
            Cache(path, newSprite, ratio);
            handler(newSprite, ratio);
          }
        }
      );
      request.Send();
  }

  /// <summary>
  /// Classifies a path by its prefix. "N/A" is treated as the default "m001".
  /// </summary>
  static string AvatarType(string avatarPath) {
    if (avatarPath.Equals("N/A")) {
      avatarPath = "m001";
    }

    // Prefixes are checked in order, so any path starting with "m" or "f" counts as local.
    if (avatarPath.StartsWith("m") || avatarPath.StartsWith("f") || avatarPath.StartsWith("admin")) {
      return "local";
    }
    
    if (avatarPath.StartsWith("http")) {
      return "web";
    }
    
    if (avatarPath.StartsWith("/")) {
      return "fb";
    }
    
    return "error";
  }

  static void Cache(string avatarPath, Sprite sprite, float ratio) {
    // The first sprite cached for a path is kept; a later download of the same path is shown but
    // not stored.
    if (!SpriteMap.ContainsKey(avatarPath)) {
      SpriteMap[avatarPath] = sprite;
      SpriteTypeMap[avatarPath] = AvatarType(avatarPath);
      SpriteRatioMap[avatarPath] = ratio;
    }
  }
}
