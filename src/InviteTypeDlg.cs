/*
 * Component with empty Start and Update, so attaching it adds no behavior.
 */
using UnityEngine;

public class InviteTypeDlg : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
