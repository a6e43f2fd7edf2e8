/*
 * Channel hardware kinds; StringEnumConverter makes Json.NET write member names such as
 * "MainBoard" rather than numbers, so renaming a member changes the JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SollaRix.Server.Services.Contexts.DeviceContext
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ChannelType
    {
        //チャンネルはパソコンと有線のみの状態. いずれMainBoardかChannelBoardへ変更される
        NoHardware,
        //チャンネル情報が確定したハードウェアに接続済み。メインボード情報及びチャンネル情報が入手済みの場合
        MainBoard,
        //ハードウェアに接続されているが、チャンネル情報の入手のみで実施中の場合
        ChannelBoard,
    }
}
