using UnityEngine;
using System.Security.Cryptography;

namespace LantaRa
{
	/// <summary>
	/// This is an interface that needs to be implemented by each platforms. Currently Amazon, Android and iOS.
	/// </summary>
	public class CloudSaveLoadIOS
	{
	}
}
