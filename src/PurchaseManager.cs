/*
 * Sends an IAP receipt to the server and keeps it in PlayerPrefs under "processing_purchase" until
 * a successful reply clears it and reloads the account; RecoverFailedIAP resends a stored receipt.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using BaseData;
using MyExtension;
using System;

public class PurchaseManager
{
  public static void RecoverFailedIAP() {
    string processingPurchase = PlayerPrefs.GetString("processing_purchase", string.Empty);
    if (!processingPurchase.Equals(string.Empty)) {
      PostPurchaseResult(processingPurchase);
    }
  }

  public static void PostPurchaseResult(string receipt) {
    // Saved before posting, so an interrupted request leaves it for RecoverFailedIAP.
    PlayerPrefs.SetString("processing_purchase", receipt);

    Dictionary<string, string> notification = new Dictionary<string, string>() { 
      { "receipt", receipt }, 
      { "device_id" , AppInfo.UniqueDeviceID }
    };

    // A retry from the error handler resends the stored receipt.
    ErrorHandler.Retry = RecoverFailedIAP;
    AppData.Post("iap_purchases/process_iap", notification, OnIAPFinished, ErrorHandler.Show);
  }

  static void OnIAPFinished(JsonData data) {
    PlayerPrefs.SetString("processing_purchase", string.Empty);
    LocalData.LoadAccount();
  }
}
