/*
 * Loads a texture from a URL and hands it to a callback. The download runs as a coroutine hosted
 * by the SocialManager instance. The request is a POST with a UTF-8 body when post data is given,
 * and a plain GET otherwise.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Vellatix.Social
{
	public class Web
	{
		string _url;
		string _postData;

		public Web(string url, string postData)
		{
			_url = url;
			_postData = postData;
		}

		public void GetTexture(Action<Texture2D> completed)
		{
			// An empty URL answers null at once, without starting a coroutine.
			if (string.IsNullOrEmpty(_url))
			{
				completed(null);
				return;
			}
			SocialManager.instance.StartCoroutine(C_GetTexture(completed));
		}

		IEnumerator C_GetTexture(Action<Texture2D> completed)
		{
			WWW www = new WWW(_url, string.IsNullOrEmpty(_postData) ? null : Encoding.UTF8.GetBytes(_postData));
			yield return www;
			// A failed request yields null, so callers only need a null check.
			completed(string.IsNullOrEmpty(www.error) ? www.texture : null);
		}
	}
}
