/*
 * Serializable set of UI references for another player: avatar, head, name, meili text, title and
 * VIP image.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class OtherPlayerObject
{
	public GameObject avatar;
	public GameObject head;
	public Text tName;
	public Text tMeili;
	public GameObject titleBg;
	public Text tTitle;
	public GameObject imageVIP;
}
