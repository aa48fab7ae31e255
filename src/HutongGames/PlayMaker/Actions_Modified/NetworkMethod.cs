/*
 * Names five HTTP request methods: GET, POST, PUT, HEAD, DELETE.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Tamarin.Http;

namespace HutongGames.PlayMaker.Actions_Modified
{
	public enum NetworkMethod
	{
		GET,
		POST,
		PUT,
		HEAD,
		DELETE
	}
}
