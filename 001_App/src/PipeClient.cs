/*
 * Client end of a named pipe on the local machine. It sends commands with optional serialized
 * payloads and hands received messages to registered handlers. Connect opens the stream under
 * PipeLock and starts _PipeDataReader on a background thread, and the handlers in PipeReadCallback
 * are where incoming messages go. The send methods build a MessagePacket and write it through
 * _PipeDataSender, which needs a connected stream. Dispose closes the stream, after which Connect
 * can open a fresh one.
 */
using System;
using System.IO.Pipes;
using System.Threading;


internal sealed partial class PipeClient : IDisposable
{
    // コールバック定義
    public delegate void MessageHandler(MessagePacket message);

    //-------------------------------------
    // 公開メソッド
    //-------------------------------------
    /// <summary>
    /// 初期化
    /// </summary>
    ///<param name="pipe_name">パイプ名</param>
    public PipeClient(string pipe_name)
    {
        PipeName = pipe_name;
    }

    /// <summary>
    /// 読み込みで受け取るデータがあったら呼び出される関数を追加する
    /// </summary>
    /// <param name="func">コールバック関数</param>
    public void AddHandler(MessageHandler func)
    {
        // Combining with a null list yields func alone, so the first handler needs no special
        // case; adding the same handler twice makes it run twice.
        PipeReadCallback = (MessageHandler)Delegate.Combine(PipeReadCallback, func);
    }

    /// <summary>
    /// 登録したコールバック関数を削除する
    /// </summary>
    /// <param name="func">コールバック関数</param>
    public void RemoveHandler(MessageHandler func)
    {
        // Removes the last matching occurrence; removing the only handler leaves the field null.
        PipeReadCallback = (MessageHandler)Delegate.Remove(PipeReadCallback, func);
    }

    /// <summary>
    /// パイプに接続し、読み込みスレッドを開始する
    /// </summary>
    public void Connect()
    {
        lock (PipeLock)
        {
            // An already connected stream returns early, without starting a second reader thread.
            if (PipeStream != null && PipeStream.IsConnected)
            {
                return;
            }

            if (PipeStream == null)
            {
                // パイプサーバ側のPCがローカルなら '.' と書く
                PipeStream = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            }

            if (!PipeStream.IsConnected)
            {
                try
                {
                    // Waits up to 5000 ms; on timeout or any other failure the stream is closed
                    // and nulled so the next Connect starts fresh, and the caller gets an
                    // Exception with an empty message.
                    PipeStream.Connect(5000);
                }
                catch
                {
                    _ClosePipe();
                    throw new Exception("");
                }
            }

            // Every Connect that reaches this point starts a new reader; as a background thread it
            // does not keep the process alive.
            Thread readThread = new Thread(new ThreadStart(this._PipeDataReader));
            readThread.IsBackground = true;
            readThread.Start();
        }
    }

    /// <summary>
    /// パイプに対してコマンドを送信する
    /// </summary>
    /// <param name="command">送信するコマンド</param>
    public void SendMessage(CommandCode command)
    {
        MessagePacket message = new MessagePacket();
        MessageHeader header = default(MessageHeader);
        header.MessageId = (int)command;
        // Header-only message: PayloadLength is 0 and Payload is left unset.
        header.PayloadLength = 0;
        message.Header = header;
        _PipeDataSender(message);
    }

    /// <summary>
    /// パイプに対してコマンドとデータを送信する
    /// </summary>
    /// <typeparam name="T">送信するデータの型</typeparam>
    /// <param name="command">送信するコマンド</param>
    /// <param name="value">送信するデータ</param>
    public void SendMessageWithPayload<T>(CommandCode command, T value)
    {
        MessagePacket message = new MessagePacket();
        MessageHeader header = default(MessageHeader);
        header.MessageId = (int)command;
        header.PayloadLength = 0;
        message.Header = header;

        if (value != null)
        {
            message.Payload = Serializer.Serialize(value, false);
            // Header.PayloadLength must match the encoded payload size; a null value is sent with
            // length 0 and no payload.
            message.Header.PayloadLength = message.Payload.Length;
        }

        _PipeDataSender(message);
    }

    /// <summary>
    /// リソースを解放する
    /// </summary>
    public void Dispose()
    {
        // Shares the lock with Connect so closing and opening cannot interleave; a second call
        // does nothing because the stream is already null.
        lock (PipeLock)
        {
            if (PipeStream != null)
            {
                _ClosePipe();
            }
        }
    }

    //-------------------------------------
    // 非公開メソッド
    //-------------------------------------
    /// <summary>
    /// パイプに書き込む
    /// </summary>
    /// <param name="msg">書き込むエンティティ</param>
    private void _PipeDataSender(MessagePacket msg)
    {
        // Serialization runs outside the try, so its exceptions propagate unchanged; write or
        // flush failures are replaced by an Exception carrying the command name.
        byte[] buffer = SerializationHelper.SerializeWithPayload(msg);
        try
        {
            PipeStream.Write(buffer, 0, buffer.Length);
            PipeStream.Flush();
        }
        catch
        {
            throw new Exception("" + ((CommandCode)msg.Header.MessageId).ToString());
        }
    }

    /// <summary>
    /// パイプを閉じる
    /// </summary>
    private void _ClosePipe()
    {
        PipeStream.Close();
        PipeStream.Dispose();
        // A null stream makes the next Connect create a new NamedPipeClientStream.
        PipeStream = null;
    }

    //-------------------------------------
    // メンバ変数
    //-------------------------------------
    private MessageHandler PipeReadCallback;    // パイプ受信時のコールバック
    private NamedPipeClientStream PipeStream;   // パイプのインスタンス
    private string PipeName;                    // パイプ名。Serverと同じパイプ名にすること
    private object PipeLock = new object();
}
