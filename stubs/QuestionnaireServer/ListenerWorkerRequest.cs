// Stand-in of the questionnaire server: one HttpListener request as the ASP.NET runtime sees it (body, headers, cookies, status).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace QuestionnaireServer
{
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private HttpListenerContext m_context;
        private MemoryStream m_body = new MemoryStream();

        public ListenerWorkerRequest(HttpListenerContext _context)
            : base(_context.Request.Url.AbsolutePath.TrimStart('/'), _context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            m_context = _context;
        }

        public override string GetHttpVerbName()
        {
            return m_context.Request.HttpMethod;
        }

        public override string GetHttpVersion()
        {
            return "HTTP/" + m_context.Request.ProtocolVersion;
        }

        public override string GetRemoteAddress()
        {
            return m_context.Request.RemoteEndPoint.Address.ToString();
        }

        public override int GetLocalPort()
        {
            return m_context.Request.LocalEndPoint.Port;
        }

        public override string GetKnownRequestHeader(int _index)
        {
            return m_context.Request.Headers[GetKnownRequestHeaderName(_index)];
        }

        public override string GetUnknownRequestHeader(string _name)
        {
            return m_context.Request.Headers[_name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            List<string[]> headers = new List<string[]>();
            foreach (string name in m_context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                    headers.Add(new string[] { name, m_context.Request.Headers[name] });
            }
            return headers.ToArray();
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return false;
        }

        public override int ReadEntityBody(byte[] _buffer, int _size)
        {
            return m_context.Request.InputStream.Read(_buffer, 0, _size);
        }

        public override int ReadEntityBody(byte[] _buffer, int _offset, int _size)
        {
            return m_context.Request.InputStream.Read(_buffer, _offset, _size);
        }

        public override void SendStatus(int _statusCode, string _statusDescription)
        {
            m_context.Response.StatusCode = _statusCode;
            m_context.Response.StatusDescription = _statusDescription;
        }

        public override void SendKnownResponseHeader(int _index, string _value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(_index), _value);
        }

        public override void SendUnknownResponseHeader(string _name, string _value)
        {
            // The listener writes its own length, connection and server headers.
            switch (_name)
            {
                case "Content-Length":
                case "Transfer-Encoding":
                case "Connection":
                case "Keep-Alive":
                case "Server":
                    break;
                case "Content-Type":
                    m_context.Response.ContentType = _value;
                    break;
                default:
                    m_context.Response.AppendHeader(_name, _value);
                    break;
            }
        }

        public override void SendResponseFromMemory(byte[] _data, int _length)
        {
            m_body.Write(_data, 0, _length);
        }

        public override void FlushResponse(bool _finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            m_context.Response.ContentLength64 = m_body.Length;
            m_body.WriteTo(m_context.Response.OutputStream);
            m_context.Response.Close();
        }
    }
}
