using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using GALMEZA.Portable.Singletons;

/// <summary>
/// Owns the sign-in flow; the sign-in panel shows only while Play Games is not connected.
/// </summary>
public class GoogleServicesManager : SingletonMonoBehaviour<GoogleServicesManager>
{

	/// <summary>
	/// Static, so listeners need no instance; raised only on a successful connection.
	/// </summary>
	public static event Action OnConnectionSucseed;
	
	public event Action OnConnectCallback;
	public GoogleServicesUIController _UiController;

	[SerializeField] private bool ConnectOnStart = true;
    
	void Start() {
		_UiController.SetActive(!GooglePlayConnection.Instance.IsConnected);
    }

    private void OnEnable() {
		GooglePlayConnection.ActionConnectionResultReceived += ConnectionResultListener;
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
    }

	private void OnDisable() {
		GooglePlayConnection.ActionConnectionResultReceived -= ConnectionResultListener;
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded -= ActionAvailableDeviceAccountsLoaded;
	}


    
    [ContextMenu("Connect")]
	public void Connect() {
		GooglePlayConnection.Instance.Connect();
	}

	/// <summary>
	/// Replaces any earlier callback; it runs once, on the next connection result.
	/// </summary>
	public void Connect(Action callback) {
		OnConnectCallback = callback;
		GooglePlayConnection.Instance.Connect();
	}
    
	[ContextMenu("Disconnect")]
	public void Disconnect() {
		GooglePlayConnection.Instance.Disconnect();
    }

    [ContextMenu("LoadAvalibleAccs")]
	public void LoadAvalibleAccs() {
		GooglePlayManager.Instance.RetrieveDeviceGoogleAccounts();
    }

	/// <summary>
	/// A success hides the panel, and a failure leaves it up for a retry; any result runs the
	/// stored callback before success is checked.
	/// </summary>
	private void ConnectionResultListener(GooglePlayConnectionResult result) {
		if (_UiController && result.IsSuccess){
			_UiController.SetActive(false);
		}

		if(OnConnectCallback!=null){
			Action callback = OnConnectCallback;
			OnConnectCallback = null;
			callback();
		}

		if(result.IsSuccess) {
            Debug.Log("[GoogleServices] : Connected!");

			if(OnConnectionSucseed!=null) {
				OnConnectionSucseed();
            }
        } else {
			Debug.Log("Cnnection failed with code: "+result.code.ToString());
		}
	}

	/// <summary>
	/// Lists the manager's account list, not the accounts argument.
	/// </summary>
	private void ActionAvailableDeviceAccountsLoaded(List<string> accounts) {
		string str = "Device contains following google accounts:\n";

		foreach(string a in GooglePlayManager.Instance.deviceGoogleAccountList) {
			str += a+ "\n";
		}

		AndroidDialog dialog = AndroidDialog.Create("Accounts Loaded", str, "Sign With Last one", "Do Nothing");
		dialog.ActionComplete += SignDialogComplete;
	}

	/// <summary>
	/// Signs in with the last account in the list; with no accounts it does nothing.
	/// </summary>
	private void SignDialogComplete(AndroidDialogResult res) {
		if(res == AndroidDialogResult.YES && GooglePlayManager.Instance.deviceGoogleAccountList.Count > 0) {
			GooglePlayConnection.Instance.Connect(GooglePlayManager.Instance.deviceGoogleAccountList[GooglePlayManager.Instance.deviceGoogleAccountList.Count - 1]);
		}
	}
}
