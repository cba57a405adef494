/*
 * Holds one packet as a PayloadHeader plus a body byte array, and stamps the same magic number
 * into every header it builds. The copy constructor duplicates the IV, tag and body arrays. The
 * other constructors store the arrays they are given and set nextPktLen from the body length.
 */
using System;

internal sealed class CipherEnvelope
{
    public PayloadHeader Header;
    public byte[] Body;
    public CipherEnvelope()
    {
        Header = new PayloadHeader();
        Header.magicNumber = 636490665;
    }

    /// <summary>
    /// Copies exactly nextPktLen bytes of the source body, so ctx.Body must hold at least that
    /// many; a nextPktLen of zero or less yields a null Body.
    /// </summary>
    public CipherEnvelope(CipherEnvelope ctx)
    {
        Header = new PayloadHeader();
        if (ctx.Header.iv != null)
        {
            Header.iv = new byte[ctx.Header.iv.Length];
            Array.Copy(ctx.Header.iv, Header.iv, ctx.Header.iv.Length);
        }

        if (ctx.Header.tag != null)
        {
            Header.tag = new byte[ctx.Header.tag.Length];
            Array.Copy(ctx.Header.tag, Header.tag, ctx.Header.tag.Length);
        }

        Header.nextPktLen = ctx.Header.nextPktLen;
        Header.aesKeyID = ctx.Header.aesKeyID;
        Header.pktType = ctx.Header.pktType;
        Header.payloadSize = ctx.Header.payloadSize;
        Header.magicNumber = 636490665;

        if (ctx.Header.nextPktLen > 0)
        {
            Body = new byte[ctx.Header.nextPktLen];
            Array.Copy(ctx.Body, Body, ctx.Header.nextPktLen);
        }
        else
        {
            Body = null;
        }
    }

    public CipherEnvelope(MessageType pktType, byte[] data)
    {
        Body = data;
        Header = new PayloadHeader();
        Header.aesKeyID = pktType;
        Header.magicNumber = 636490665;
        Header.nextPktLen = Body != null ? Body.Length : 0;
    }

    /// <summary>
    /// A null data array gives nextPktLen 0; pktType and payloadSize are fixed at 1 here.
    /// </summary>
    public CipherEnvelope(byte[] iv, byte[] tag, MessageType pktType, byte[] data)
    {
        Body = data;
        Header = new PayloadHeader();
        Header.iv = iv;
        Header.tag = tag;
        Header.aesKeyID = pktType;
        Header.magicNumber = 636490665;
        Header.nextPktLen = Body != null ? Body.Length : 0;
        Header.pktType = 1;
        Header.payloadSize = 1;
    }
}
