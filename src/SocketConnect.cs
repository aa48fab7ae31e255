/*
 * Sends a form-encoded HTTP/1.0 POST over one shared TCP socket and passes the response body, or a
 * failure, to an ApiTaskHelper callback. PostData connects first when needed, and ConnectCallback
 * then calls PostData again with the URL, body and encoding stored in fields. SendCallback starts
 * Receive, and ReceiveCallback reads until the server closes the connection, then follows a 302
 * redirect or extracts the body. Each stage waits up to ten seconds on its own ManualResetEvent;
 * on timeout it closes the socket and reports API_STATE_TIMEOUT. The singleton's socket and stored
 * request fields are shared by all callers of GetInstance.
 */
using UnityEngine;
using System.IO;
using System;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;

public class SocketConnect
{
		/// <summary>
		/// This is the limit for each single wait: the connect, the send, or the whole receive.
		/// </summary>
		private const int TIME_OUT_MILLISEC = 10000;
		/// <summary>
		/// Each event is reset before its operation starts and set by the matching callback, which
		/// releases the thread blocked in WaitOne.
		/// </summary>
		private ManualResetEvent ConnectDone = new ManualResetEvent(false);
		private ManualResetEvent SendDone = new ManualResetEvent(false);
		private ManualResetEvent ReceiveDone = new ManualResetEvent(false);
		/// <summary>
		/// The request is kept across the connect step so that ConnectCallback can send it once
		/// connected.
		/// </summary>
		private string m_strPostURL;
		private string m_strPostString;
		private string m_strEncoding;
		private Socket clientSocket = null;
		
		private static SocketConnect instance = null;
	
		private SocketConnect()
		{
		}
	
		public static SocketConnect GetInstance()
		{
				if (instance == null) {
						instance = new SocketConnect ();
				}
				return instance;
		}

		public void ConnectServer (ApiTaskHelper.CallbackDelegate calFunc, string strIp, int iPort)
		{
				ConnectDone.Reset ();

				// IPAddress.Parse accepts only literal address text; a host name throws
				// FormatException, which PostData's catch reports as API_STATE_ERROR.
				IPAddress ipAddress = IPAddress.Parse(strIp);
				IPEndPoint remoteEP = new IPEndPoint(ipAddress, iPort);

				// An existing socket is reused, as it is after the disconnect-for-reuse branch of
				// Closed.
				if (clientSocket == null) {
						clientSocket = new Socket (ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}

				StateObject state = new StateObject();
				state.calFunc = calFunc;

				clientSocket.BeginConnect (remoteEP, new AsyncCallback (ConnectCallback), state);

				// The caller blocks only until the connect callback signals; the send and receive
				// that follow run on the callback's thread.
				bool bSignaled = ConnectDone.WaitOne (TIME_OUT_MILLISEC, true);
				if (bSignaled == false) {
						Closed();
					
						if(DataManager.IsDebugMode)
							Debug.Log ("SocketConnect ConnectServer Timeout");
						
						if (calFunc != null) {
								calFunc (ApiTaskHelper.API_STATE.API_STATE_TIMEOUT, string.Empty);
						}
				}
		}

		private void ConnectCallback (IAsyncResult asyncConnect)
		{
				// This is signalled first so ConnectServer stops waiting before the request is
				// sent from this thread.
				ConnectDone.Set (); 

				// After a timeout Closed has already dropped the socket and told the caller.
				if (clientSocket == null) {
						return;
				}
        
				StateObject state = (StateObject)asyncConnect.AsyncState;        

				try {
						clientSocket.EndConnect (asyncConnect);
						// Sends the stored request now that clientSocket is connected.
						PostData (m_strPostURL, m_strPostString, m_strEncoding, state.calFunc);
        
				} catch (SocketException se) {
						Closed();
					
						if(DataManager.IsDebugMode)
							Debug.Log ("ConnectCallback SocketException " + se.ErrorCode);
					
						if (state.calFunc != null) {
								// Socket failures pass the numeric error code as the result text;
								// other exceptions pass an empty string.
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, se.ErrorCode.ToString ());
						}
				} catch (Exception ex) {
						Closed();
					
						if(DataManager.IsDebugMode)
							Debug.Log ("ConnectCallback Exception Error" + ex.ToString ());
					
						if (state.calFunc != null) {
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
						}
				}
		}
	
	
		public void PostData (string postURL, string postString, string encoding , ApiTaskHelper.CallbackDelegate calFunc)
		{
				m_strPostURL = postURL;
				m_strPostString = postString;
				m_strEncoding = encoding;

				try {
						Uri url = new Uri (postURL);
	
						// With no connected socket, this connects and returns, and ConnectCallback
						// calls PostData again with the fields stored above.
						if (clientSocket == null || clientSocket.Connected == false) {
								ConnectServer (calFunc, url.Host, url.Port);
								return;
						}
            
						//create  HTTP post format
						string sendString = "POST {0} HTTP/1.0\r\n";
						sendString += "Host: {1}\r\n";
						sendString += "Content-Type:application/x-www-form-urlencoded\r\n";
						sendString += "Content-Length:{2}\r\n";
						sendString += "Connection:Close\r\n\r\n";
						sendString += "{3}\r\n";
	
						// {0} is the path and query, {1} the host, {2} the body length in
						// characters and {3} the body. Connection:Close asks the server to close
						// after responding, and ReceiveCallback treats that close, a zero-byte
						// read, as the end of the response.
						sendString = string.Format (sendString, url.PathAndQuery, url.Host, postString.Length, postString);

						if(DataManager.IsDebugMode)
							Debug.Log( "SocketConnect PostData " + url.AbsolutePath );
	
						// The encoding name must be one that Encoding.GetEncoding knows; otherwise
						// the general catch reports API_STATE_ERROR.
						byte[] bytePost = Encoding.GetEncoding (encoding).GetBytes (sendString);

						SendDone.Reset ();

						StateObject state = new StateObject();
						state.calFunc = calFunc;

						clientSocket.BeginSend (bytePost, 0, bytePost.Length, SocketFlags.None, new AsyncCallback (SendCallback), state);

						// When the socket was already connected, the caller waits here until the
						// send completes; the receive then happens on the send callback's thread.
						bool bSignaled = SendDone.WaitOne (TIME_OUT_MILLISEC, true);
						if (bSignaled == false) {
								Closed();
					
								if(DataManager.IsDebugMode)
									Debug.Log ("SocketConnect PostData Timeout");
					
								if (calFunc != null) {
										calFunc (ApiTaskHelper.API_STATE.API_STATE_TIMEOUT, string.Empty);
								}
						}
				} catch (SocketException se) {
						SendDone.Reset (); 
						Closed();
				
						if(DataManager.IsDebugMode)
							Debug.Log ("PostData SocketException " + se.ErrorCode);

						if (calFunc != null) {
								calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, se.ErrorCode.ToString ());
						}
				} catch (Exception ex) {
						SendDone.Reset (); 
						Closed();
				
						if(DataManager.IsDebugMode)
							Debug.Log ("SocketConnect PostData Error" + ex.ToString ());
				
						if (calFunc != null) {
								calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
						}
				}
		}
    
		private void Receive (ApiTaskHelper.CallbackDelegate calFunc)
		{
				try {
						ReceiveDone.Reset ();

						StateObject state = new StateObject();
						state.calFunc = calFunc;
						state.sb = new StringBuilder ();

						clientSocket.BeginReceive (state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback (ReceiveCallback), state);
               
						// This wait runs on the send callback's thread until the whole response
						// has arrived, since ReceiveDone is set only at end of stream or on an
						// error.
						bool bSignaled = ReceiveDone.WaitOne (TIME_OUT_MILLISEC, true);
						if (bSignaled == false) {
								Closed();
					
								if(DataManager.IsDebugMode)
									Debug.Log ("SocketConnect Receive Timeout");
					
								if (calFunc != null) {
										calFunc (ApiTaskHelper.API_STATE.API_STATE_TIMEOUT, string.Empty);
								}
						}
			
				} catch (SocketException se) {
						Closed();
				
						if(DataManager.IsDebugMode)
							Debug.Log ("Receive SocketException " + se.ErrorCode);

						if (calFunc != null) {
								calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, se.ErrorCode.ToString ());
						}
				} catch (Exception ex) {
						Closed();
					
						if(DataManager.IsDebugMode)	
							Debug.Log ("SocketConnect Receive Error" + ex.ToString ());
				
						if (calFunc != null) {
								calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
						}
				}
		}
    
		private void ReceiveCallback (IAsyncResult ar)
		{   
				// After Closed has dropped the socket, a late callback stops here.
				if (clientSocket == null) {
						return;
				}
		
				StateObject state = (StateObject) ar.AsyncState;

				try {
						int bytesRead = clientSocket.EndReceive (ar);
						
						// A positive count appends the chunk and reads again with the same state,
						// so one StringBuilder and one decoder span the whole response.
						if (bytesRead > 0) {
								// The response is decoded as UTF-8. The decoder keeps the bytes of a
								// character split between two 2048-byte chunks until the rest arrives.
								char[] chars = new char[state.decoder.GetCharCount (state.buffer, 0, bytesRead)];
								state.decoder.GetChars (state.buffer, 0, bytesRead, chars, 0);
								state.sb.Append (chars);
                     
								clientSocket.BeginReceive (state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback (ReceiveCallback), state);

						} else {
								// Zero bytes means the server closed the stream: Receive's wait is
								// released and the socket closed before parsing.
								ReceiveDone.Set ();
								Closed();
	
								string strResult = state.sb.ToString ();
					
								if(DataManager.IsDebugMode)
									Debug.Log ("SocketConnect ReceiveCallback Success " +  strResult);
					
								// For a redirect, the first Location line whose URL has a query is
								// reposted as a new POST. The URL up to the query becomes the
								// target and the query without '?' becomes the body, so ?a=1&b=2
								// posts a=1&b=2. With no such line, the callback gets
								// API_STATE_ERROR.
								if (strResult.Contains("302 Found"))
								{
										string[] strLines = strResult.Split(new string[] {"\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
										foreach (string strLine in strLines)
										{
												if (strLine.Contains("Location:"))
												{
														// Takes the text after the nine characters of
														// "Location:".
														string strNextUrl = strLine.Substring(9);
														Uri urlNext = new Uri(strNextUrl);
														
														string strAbsoluteUrl = urlNext.AbsoluteUri;
														string strQuery = urlNext.Query;

														if (strQuery.Length > 1)
														{
																int idx = strAbsoluteUrl.IndexOf(strQuery);
																strAbsoluteUrl = strAbsoluteUrl.Substring(0, idx);
																
																PostData(strAbsoluteUrl, strQuery.Substring(1), m_strEncoding, state.calFunc);

																return;
														}
												}
										}

										if (state.calFunc != null)
										{
												state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
										}
								}
								else
								{
									// The body starts after the first blank line that ends the
									// headers; it is trimmed, and an empty result is reported as
									// API_STATE_ERROR.
									string strFindKey = "\r\n\r\n";
									int iIndex = strResult.IndexOf(strFindKey);
									if (iIndex + strFindKey.Length >= 0 && iIndex + strFindKey.Length < strResult.Length)
									{
										strResult = strResult.Substring( iIndex + strFindKey.Length).Trim();
									}
									
									if (state.calFunc != null )
									{
										if (strResult.Length > 0)
										{
											state.calFunc (ApiTaskHelper.API_STATE.API_STATE_SUCCESS, strResult);
										}
										else
										{
											state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
										}
									}
								}
						}
					
				} catch (SocketException se) {
						ReceiveDone.Set ();
						Closed();
					
						if(DataManager.IsDebugMode)
							Debug.Log ("ReceiveCallback SocketException " + se.ErrorCode);
					
						if (state.calFunc != null) {
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, se.ErrorCode.ToString ());
						}
				} catch (Exception ex) {
						ReceiveDone.Set ();
						Closed();
				
						if(DataManager.IsDebugMode)		
								Debug.Log ("SocketConnect ReceiveCallback Error " +  ex.ToString ());
				
						if (state.calFunc != null) {
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
						}
				}
		}
	
		private void SendCallback (IAsyncResult asyncSend)
		{
				// This is signalled first so PostData's wait ends; Receive then blocks on this
				// thread.
				SendDone.Set ();
		
				StateObject state = (StateObject)asyncSend.AsyncState;

				try {
						clientSocket.EndSend (asyncSend);
						Receive (state.calFunc);
			
				} catch (SocketException se) {
						Closed();
						if(DataManager.IsDebugMode)
							Debug.Log ("SendCallback SocketException " + se.ErrorCode);
				
						if (state.calFunc != null) {
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, se.ErrorCode.ToString ());
						}
				} catch (Exception ex) {
						Closed();
				
						if(DataManager.IsDebugMode)
							Debug.Log ("SocketConnect SendCallback Error " + ex.ToString ());
						
						if (state.calFunc != null) {
								state.calFunc (ApiTaskHelper.API_STATE.API_STATE_ERROR, string.Empty);
						}
				}
		}

		/// <summary>
		/// On iPhone and the OSX editor, a connected socket is only disconnected for reuse and the
		/// field keeps it. Otherwise it is shut down if connected, closed and set to null, so the
		/// next post creates a new one.
		/// </summary>
		public void Closed()
		{
			
				if ((Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor) && clientSocket != null && clientSocket.Connected) {
			
						clientSocket.Disconnect (true);
				} else {
						if (clientSocket != null) {
								if (clientSocket.Connected) {
										clientSocket.Shutdown (SocketShutdown.Both);
								}
								clientSocket.Close ();
						}
			
						clientSocket = null;
				}
		}
    
		/// <summary>
		/// Per-operation state passed through the AsyncState of each Begin call. Receive makes a
		/// fresh one, so each response gets its own buffer, text and decoder.
		/// </summary>
		public class StateObject
		{
				public const int BufferSize = 2048;
				public ApiTaskHelper.CallbackDelegate calFunc;
				public byte[] buffer = new byte[BufferSize];
				public StringBuilder sb;
				public Decoder decoder = Encoding.UTF8.GetDecoder ();
		}
}
