using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    // Strings: std.wstring keeps its chars inline while the capacity at +20 is below 8, else a heap
    // pointer at +0; size at +16.
    internal unsafe static void StringTidy(std.wstring* d, bool built, uint newSize)
    {
        // Frees a heap buffer when built, then the string is inline again with the given size.
        if (built && 8U <= (uint)(*(int*)((long)d + 20)))
            DeallocateElements((void*)*(int*)d, (uint)(*(int*)((long)d + 20)) + 1U, 2U);
        *(int*)((long)d + 20) = 7;
        SetStringLength(d, newSize);
    }
    internal unsafe static std.wstring* StringAssign(std.wstring* d, char* _Ptr, uint _Count)
    {
        uint capacity = (uint)(*(int*)((long)d + 20));
        if (_Count <= capacity)
        {
            memmove(capacity < 8U ? (void*)d : (void*)*(int*)d, _Ptr, _Count * 2U);
        }
        else
        {
            // The new buffer is filled before the old one is freed, so _Ptr may point into it.
            uint newCapacity = _Count | 7U;
            void* buffer = AllocateElements(newCapacity + 1U, 2U, true);
            memmove(buffer, _Ptr, _Count * 2U);
            StringTidy(d, true, 0U);
            *(int*)d = (int)buffer;
            *(int*)((long)d + 20) = (int)newCapacity;
        }
        SetStringLength(d, _Count);
        return d;
    }
    internal unsafe static std.wstring* StringAssign(std.wstring* d, std.wstring* _Right, uint _Roff, uint _Count)
    {
        uint size = (uint)(*(int*)((long)_Right + 16));
        if (_Roff > size)
            throw new ArgumentOutOfRangeException("_Roff");
        if (_Count > size - _Roff)
            _Count = size - _Roff;
        char* chars = 8U <= (uint)(*(int*)((long)_Right + 20)) ? (char*)*(int*)_Right : (char*)_Right;
        return StringAssign(d, chars + _Roff, _Count);
    }
    internal unsafe static int StringCompare(std.wstring* d, std.wstring* _Right)
    {
        uint left = (uint)(*(int*)((long)d + 16));
        uint right = (uint)(*(int*)((long)_Right + 16));
        char* leftChars = 8U <= (uint)(*(int*)((long)d + 20)) ? (char*)*(int*)d : (char*)d;
        char* rightChars = 8U <= (uint)(*(int*)((long)_Right + 20)) ? (char*)*(int*)_Right : (char*)_Right;
        int result = CompareChars(leftChars, rightChars, left < right ? left : right);
        if (result != 0)
            return result;
        return left < right ? -1 : left > right ? 1 : 0;
    }
    /// <summary>The PageInfo title, a heap string pointer, is assigned a copy of the other.</summary>
    internal unsafe static void AssignPageTitle(PageInfoTitle* d, PageInfoTitle* source)
    {
        if (d == source)
            return;
        char* text = *(char**)source;
        free(*(void**)d);
        *(char**)d = _wcsdup(text);
    }
    /// <summary>memcpy_s: 0, 22 for a null pointer, 34 when count exceeds the destination (zeroed).</summary>
    internal unsafe static int memcpy_s(void* dest, uint destBytes, void* src, uint count)
    {
        if (count == 0U)
            return 0;
        if (dest == null)
            return 22;
        if (src == null || count > destBytes)
        {
            for (uint i = 0; i < destBytes; i++)
                ((byte*)dest)[i] = 0;
            return src == null ? 22 : 34;
        }
        memmove(dest, src, count);
        return 0;
    }
    internal unsafe static int memcpy_s(int dest, uint destBytes, void* src, uint count)
    {
        return memcpy_s((void*)dest, destBytes, src, count);
    }

    // Containers.
    unsafe static void TidyElements(void* vector, uint size)
    {
        uint first = (uint)(*(int*)vector);
        if (first != 0)
        {
            DeallocateElements((void*)first, (uint)(*(int*)((long)vector + 8) - (int)first) / size, size);
            *(int*)vector = 0;
            *(int*)((long)vector + 4) = 0;
            *(int*)((long)vector + 8) = 0;
        }
    }
    internal unsafe static void TidyVector(std.ChannelIdVector* d)
    {
        TidyElements(d, 4U);
    }
    internal unsafe static void TidyVector(std.ki* d)
    {
        TidyElements(d, 4U);
    }
    internal unsafe static void TidyVector(std.nx* d)
    {
        TidyElements(d, 4U);
    }
    internal unsafe static void TidyVector(std.sq* d)
    {
        TidyElements(d, 4U);
    }
    /// <summary>A head node: left, parent and right point at itself; black, isnil byte +13 set.</summary>
    unsafe static int HeadNode(uint size)
    {
        int* node = (int*)AllocateElements(1U, size, true);
        node[0] = node[1] = node[2] = (int)node;
        *(byte*)((long)node + 12) = 1;
        *(byte*)((long)node + 13) = 1;
        return (int)node;
    }
    internal unsafe static void* AllocateHeadNode(std.lb* d)
    {
        return (void*)HeadNode(20U);
    }
    internal unsafe static int AllocateHeadNode(std.rd* d)
    {
        return HeadNode(72U);
    }
    internal unsafe static int AllocateHeadNode(std.rf* d)
    {
        return HeadNode(76U);
    }
    internal unsafe static int AllocateHeadNode(std.ut* d)
    {
        return HeadNode(24U);
    }
    internal unsafe static int AllocateHeadNode(std.uv* d)
    {
        return HeadNode(24U);
    }
    /// <summary>A GUID tree value: the GUID, then the TreeItemVector at +16.</summary>
    internal unsafe static void DestroyGuidTreeValue(std.GuidTreeValue* d, uint flags)
    {
        TidyTreeItemVector((std.TreeItemVector*)((long)d + 16));
    }
    /// <summary>A key, then a vector of 4-byte elements at +4.</summary>
    internal unsafe static void DestroyKeyVectorPair(std.KeyVectorPair* d, uint flags)
    {
        TidyElements((void*)((long)d + 4), 4U);
    }
    /// <summary>An item command: its command ID (20 bytes), then three strings.</summary>
    internal unsafe static void DestroyItemCommand(CmxuItemCommand* d)
    {
        for (int offset = 20; offset < 92; offset += 24)
            StringTidy((std.wstring*)((long)d + offset), true, 0U);
    }
    /// <summary>HelpInfo: three strings, then the help context ID at +72 (76 bytes).</summary>
    internal unsafe static void DestroyCachedHelpInfo(CmxuViewCache.HelpInfo* d)
    {
        for (int offset = 0; offset < 72; offset += 24)
            StringTidy((std.wstring*)((long)d + offset), true, 0U);
    }
    internal unsafe static void CopyCachedHelpInfo(CmxuViewCache.HelpInfo* d, CmxuViewCache.HelpInfo* source)
    {
        for (int offset = 0; offset < 72; offset += 24)
        {
            *(int*)((long)d + offset + 20) = 7;
            SetStringLength((std.wstring*)((long)d + offset), 0U);
            StringCopyAssign((std.wstring*)((long)d + offset), (std.wstring*)((long)source + offset));
        }
        *(int*)((long)d + 72) = *(int*)((long)source + 72);
    }
    /// <summary>Grows the HelpInfo vector to hold count more; the elements move as bytes.</summary>
    internal unsafe static void GrowCachedHelpInfos(std.HelpInfoVector* d, uint count)
    {
        uint first = (uint)(*(int*)d);
        uint size = (uint)(*(int*)((long)d + 4) - (int)first) / 76U;
        uint capacity = (uint)(*(int*)((long)d + 8) - (int)first) / 76U;
        uint newCapacity = capacity + capacity / 2U;
        if (newCapacity < size + count)
            newCapacity = size + count;
        void* buffer = AllocateElements(newCapacity, 76U, true);
        if (first != 0)
        {
            memmove(buffer, (void*)first, size * 76U);
            DeallocateElements((void*)first, capacity, 76U);
        }
        *(int*)d = (int)buffer;
        *(int*)((long)d + 4) = (int)buffer + (int)(size * 76U);
        *(int*)((long)d + 8) = (int)buffer + (int)(newCapacity * 76U);
    }

    // Deleters, reference-counted releases, the registry script and the DC destructors.
    internal unsafe static void DeleteBlock(void* p)
    {
        delete(p);
    }
    /// <summary>The observer's Release: the reference count is at +4; the last one frees it.</summary>
    internal unsafe static uint ObserverRelease(CmxuMaxObserver* d)
    {
        int count = System.Threading.Interlocked.Decrement(ref *(int*)((long)d + 4));
        if (count == 0)
            delete(d);
        return (uint)count;
    }
    /// <summary>_bstr_t's data Release: the reference count is at +8; the last one frees the strings.</summary>
    internal unsafe static void BstrDataRelease(uint data)
    {
        if (System.Threading.Interlocked.Decrement(ref *(int*)(data + 8)) == 0)
        {
            FreeBstrData((_bstr_t.Data_t*)data);
            delete((void*)data, 12U);
        }
    }
    internal unsafe static void BstrDataRelease(int data)
    {
        BstrDataRelease((uint)data);
    }
    /// <summary>Frees each key and value of the replacement map, then empties it.</summary>
    internal unsafe static int ClearExpansionVector(ATL.CExpansionVector* d)
    {
        int count = *(int*)((long)d + 8);
        for (int i = 0; i < count; i++)
        {
            DeleteArray((*(int**)d)[i]);
            DeleteArray((*(int**)((long)d + 4))[i]);
        }
        SimpleMapRemoveAll((ATL.CSimpleMap*)d);
        return 0;
    }
    /// <summary>The registry script is a "REGISTRY" resource of this DLL; a failed lookup gives its error as an HRESULT.</summary>
    internal unsafe static int UpdateRegistryFromResourceS(ATL.CAtlModule* d, char* lpszRes, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        fixed (char* type = "REGISTRY")
            return FindResourceW(AfxGetResourceHandle(), lpszRes, type) == null ? LastErrorToHResult() : 0;
    }
    internal unsafe static int UpdateRegistryFromResourceS(ATL.CAtlModule* d, uint nResID, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries)
    {
        return UpdateRegistryFromResourceS(d, (char*)nResID, bRegister, pMapEntries);
    }
    /// <summary>CDC's destructor: deletes the DC only when this object created it (flag at +9).</summary>
    internal unsafe static void DestroyDC(CniDC* d)
    {
        if (*(byte*)((long)d + 9) != 0 && *(int*)((long)d + 4) != 0)
            DeleteDC((uint)(*(int*)((long)d + 4)));
        *(int*)((long)d + 4) = 0;
    }
    /// <summary>A window DC's destructor: releases an owned DC (+4) to its window (+12).</summary>
    internal unsafe static void DestroyWindowDC(CniWindowDC* d)
    {
        if (*(byte*)((long)d + 9) != 0 && *(int*)((long)d + 4) != 0)
            ReleaseDC(*(int*)((long)d + 12), *(int*)((long)d + 4));
        *(int*)((long)d + 4) = 0;
    }
    /// <summary>At exit: nothing is left to release; MFC unregisters the window classes it registered.</summary>
    internal static void CleanupAtExit()
    {
    }
}
