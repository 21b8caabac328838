/*
 * Plain holder pairing a display name with a colour for chat.
 */
using UnityEngine;

namespace HelperClasses{
public class ChatInfo{

	public string name;
	public Color colour;

	}
}
