/*
 * Bundles one HTTP request with its settings, a result callback, an attempt counter and a result
 * object.
 */
using SolriVo.Model;
using SolriVo.Utils;
using ICSharpCode.SharpZipLib.Zip;
using log4net;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Web;
namespace HttpState
{
	internal class RequestState
	{
		public HttpWebRequest Request;

		public Action<HttpResults> ResultCallback;

		public HttpItems RequestItems;

		public int Attempts;

		/// <summary>
		/// Created at construction, so Result starts out non-null.
		/// </summary>
		public HttpResults Result = new HttpResults();
	}
}
