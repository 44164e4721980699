/*
 * Declares a byte-valued note enum and the contract for a MIDI output connection that counts
 * devices, resets, sends short messages with an optional play duration, and converts between notes
 * and frequencies, reporting every outcome through OperateResult.
 */
using Zenteto.CommonModelLibrary.Model;

namespace Zenteto.CommonModelLibrary.Communication.Transfer.Audio
{
    /// <summary>
    /// 定义的C大调音符表
    /// </summary>
    public enum MusicalNodeValue : byte
    {
        /// <summary>
        /// Values rise by one per semitone from 12 with no gaps, so moving up an octave adds 12: C0
        /// = 12, C4 = 60, A4 = 69.
        /// </summary>
        C0 = 12,
        /// <summary>
        /// Each name with an underscore sits exactly one value above the plain name before it, here
        /// C0 = 12 and C_0 = 13.
        /// </summary>
        C_0 = 13,
        D0 = 14, 
        D_0 = 15, 
        E0 = 16,
        F0 = 17,
        F_0 = 18,
        G0 = 19, 
        G_0 = 20, 
        A0 = 21, 
        A_0 = 22, 
        B0 = 23,
        C1 = 24,
        C_1 = 25,
        D1 = 26, 
        D_1 = 27, 
        E1 = 28,
        F1 = 29,
        F_1 = 30,
        G1 = 31, 
        G_1 = 32, 
        A1 = 33, 
        A_1 = 34, 
        B1 = 35,
        C2 = 36,
        C_2 = 37,
        D2 = 38, 
        D_2 = 39, 
        E2 = 40,
        F2 = 41,
        F_2 = 42,
        G2 = 43, 
        G_2 = 44, 
        A2 = 45, 
        A_2 = 46, 
        B2 = 47,
        C3 = 48,
        C_3 = 49,
        D3 = 50, 
        D_3 = 51, 
        E3 = 52,
        F3 = 53,
        F_3 = 54,
        G3 = 55, 
        G_3 = 56, 
        A3 = 57, 
        A_3 = 58, 
        B3 = 59,
        C4 = 60,
        C_4 = 61,
        D4 = 62, 
        D_4 = 63, 
        E4 = 64,
        F4 = 65,
        F_4 = 66,
        G4 = 67, 
        G_4 = 68, 
        A4 = 69, 
        A_4 = 70, 
        B4 = 71,
        C5 = 72,
        C_5 = 73,
        D5 = 74, 
        D_5 = 75, 
        E5 = 76,
        F5 = 77,
        F_5 = 78,
        G5 = 79, 
        G_5 = 80, 
        A5 = 81, 
        A_5 = 82, 
        B5 = 83,
        C6 = 84,
        C_6 = 85,
        D6 = 86, 
        D_6 = 87, 
        E6 = 88,
        F6 = 89,
        F_6 = 90,
        G6 = 91, 
        G_6 = 92, 
        A6 = 93, 
        A_6 = 94, 
        B6 = 95,
        C7 = 96,
        C_7 = 97,
        D7 = 98, 
        D_7 = 99, 
        E7 = 100,
        F7 = 101,
        F_7 = 102,
        G7 = 103, 
        G_7 = 104, 
        A7 = 105, 
        A_7 = 106, 
        B7 = 107,
        C8 = 108,
        C_8 = 109,
        D8 = 110, 
        D_8 = 111, 
        E8 = 112,
        F8 = 113,
        F_8 = 114,
        G8 = 115, 
        G_8 = 116, 
        A8 = 117, 
        A_8 = 118, 
        B8 = 119,
        C9 = 120,
        C_9 = 121,
        D9 = 122, 
        D_9 = 123, 
        E9 = 124,
        F9 = 125,
        F_9 = 126,
        /// <summary>
        /// G9 = 127 ends the table; 127 is also the largest value a 7-bit MIDI data byte can hold,
        /// so no higher member exists.
        /// </summary>
        G9 = 127,
    }

    /// <summary>
    /// Midi Out Connection
    /// </summary>
    public interface IMidiOutConnection : IConnection
    {
        /// <summary>
        /// The count arrives through value, so read it only after the returned OperateResult
        /// reports success.
        /// </summary>
        OperateResult GetNumDevs(out uint value);

        OperateResult Reset();
        
        OperateResult PlayShortMsg();

        /// <summary>
        /// This overload takes command and channel as separate bytes; playduration defaults to 0
        /// when left out.
        /// </summary>
        OperateResult PlayShortMsg(byte volume, byte scale, byte command, byte channel, int playduration = 0);

        /// <summary>
        /// Same shape as the previous overload, but one devicetype byte takes the place of command
        /// and channel.
        /// </summary>
        OperateResult PlayShortMsg(byte volume, byte scale, byte devicetype, int playduration = 0);

        /// <summary>
        /// The frequency comes back through freq, so the OperateResult decides whether that value
        /// can be used.
        /// </summary>
        OperateResult NoteToFrequency(MusicalNodeValue note_value, out float freq);

        /// <summary>
        /// The target type only names notes 12 to 127, and the OperateResult tells whether
        /// note_value was set.
        /// </summary>
        OperateResult FrequencyToNote(float input, out MusicalNodeValue note_value);
    }
}
