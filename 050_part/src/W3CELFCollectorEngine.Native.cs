/**
 * @file	W3CELFCollectorEngine.Native.cs.
 *
 * @brief	The members of the collector engine's other half (C++/CLI, with the native W3C
 * 			log reader) that W3CELFCollectorEngine.cs calls; the reader itself is not here.
 */

/// @brief	The native reader's state the engine points to; no reader fills it here.
public struct W3CCollectorEngineNativeData
{
}

public partial class W3CELFCollectorEngine
{
    /// @brief	Drops the rows and the native state the engine holds.
    private unsafe void Cleanup()
    {
        m_rows = null;
        m_pND = null;
    }
}
