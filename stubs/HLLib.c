/*
 * Stand-in for the native package library HLLib.dll, which can't be had here. A small C library
 * with only the calls the program makes, reading PAK packages for real; built by the build into
 * libHLLib.so, which Mono loads for HLLib.dll.
 *
 * A PAK package: "PACK", the directory's offset and length (32-bit, little-endian), and a
 * directory of 64-byte entries: a 56-byte zero-padded path, then the file's offset and length.
 * Every item has an index, the root folder being 0. One package is open at a time.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

/* The options of HLOption in src/NativeTypes.cs, and the item types GCFTreeNode takes. */
enum { HL_VERSION, HL_OVERWRITE_FILES, HL_PROC_VALIDATE_FILE_PROGRESS, HL_PROC_DEFRAGMENT_PROGRESS_EX };
enum { HL_ITEM_FOLDER, HL_ITEM_FILE };

/* The version of the interface this library implements, the one WinMain checks. */
#define HL_INTERFACE_VERSION 33818112u

#define HL_NAME_LENGTH 56
#define HL_ENTRY_LENGTH 64
#define HL_CHUNK 4096
#define HL_NONE 0xffffffffu

typedef void (*HLValidateFileProgressProc)(void *pFile, uint32_t uiBytesValidated, uint32_t uiBytesTotal, uint8_t *pCancel);
typedef void (*HLDefragmentProgressExProc)(void *pFile, uint32_t uiFilesDefragmented, uint32_t uiFilesTotal, uint64_t uiBytesDefragmented, uint64_t uiBytesTotal, uint8_t *pCancel);

typedef struct
{
	char lpName[HL_NAME_LENGTH + 1];
	int iType;
	uint32_t uiOffset, uiSize;
	uint32_t uiChildCount, uiFirstChild, uiLastChild, uiNextSibling;
} HLItem;

typedef struct
{
	FILE *pFile;
	char *lpPath;
	uint8_t *lpDirectory;
	uint32_t uiEntryCount;
	HLItem *lpItems;
	uint32_t uiItemCount;
} HLPackage;

static int bOverwriteFiles = 0;
static HLValidateFileProgressProc pValidateFileProgressProc = NULL;
static HLDefragmentProgressExProc pDefragmentProgressExProc = NULL;
static HLPackage Package;

uint32_t hlGetUnsignedInteger(int eOption)
{
	return eOption == HL_VERSION ? HL_INTERFACE_VERSION : 0;
}

void hlSetBoolean(int eOption, uint8_t bValue)
{
	if(eOption == HL_OVERWRITE_FILES)
		bOverwriteFiles = bValue;
}

void hlSetVoid(int eOption, void *pValue)
{
	if(eOption == HL_PROC_VALIDATE_FILE_PROGRESS)
		pValidateFileProgressProc = (HLValidateFileProgressProc)pValue;
	else if(eOption == HL_PROC_DEFRAGMENT_PROGRESS_EX)
		pDefragmentProgressExProc = (HLDefragmentProgressExProc)pValue;
}

static uint32_t ReadUInt32(const uint8_t *lpData)
{
	return lpData[0] | (lpData[1] << 8) | (lpData[2] << 16) | ((uint32_t)lpData[3] << 24);
}

static void WriteUInt32(uint8_t *lpData, uint32_t uiValue)
{
	lpData[0] = uiValue;
	lpData[1] = uiValue >> 8;
	lpData[2] = uiValue >> 16;
	lpData[3] = uiValue >> 24;
}

/* Adds an item below uiFolder (HL_NONE for the root) and answers its index. */
static uint32_t AddItem(HLPackage *pPackage, uint32_t uiFolder, const char *lpName, size_t uiNameLength, int iType)
{
	HLItem *pItem;
	uint32_t uiItem = pPackage->uiItemCount++;

	pPackage->lpItems = realloc(pPackage->lpItems, pPackage->uiItemCount * sizeof(HLItem));
	pItem = &pPackage->lpItems[uiItem];
	memset(pItem, 0, sizeof(HLItem));
	memcpy(pItem->lpName, lpName, uiNameLength);
	pItem->iType = iType;
	pItem->uiFirstChild = pItem->uiLastChild = pItem->uiNextSibling = HL_NONE;

	if(uiFolder != HL_NONE)
	{
		HLItem *pFolder = &pPackage->lpItems[uiFolder];
		if(pFolder->uiChildCount++ == 0)
			pFolder->uiFirstChild = uiItem;
		else
			pPackage->lpItems[pFolder->uiLastChild].uiNextSibling = uiItem;
		pFolder->uiLastChild = uiItem;
	}
	return uiItem;
}

static void FreePackage(HLPackage *pPackage)
{
	if(pPackage->pFile != NULL)
		fclose(pPackage->pFile);
	free(pPackage->lpPath);
	free(pPackage->lpDirectory);
	free(pPackage->lpItems);
	memset(pPackage, 0, sizeof(HLPackage));
}

static int ReadPackage(HLPackage *pPackage, const char *lpFileName)
{
	uint8_t lpHeader[12];
	uint32_t uiDirectoryLength, i;

	if((pPackage->pFile = fopen(lpFileName, "rb")) == NULL)
		return 0;
	if(fread(lpHeader, 1, sizeof(lpHeader), pPackage->pFile) != sizeof(lpHeader) || memcmp(lpHeader, "PACK", 4) != 0)
		return 0;

	uiDirectoryLength = ReadUInt32(lpHeader + 8);
	pPackage->uiEntryCount = uiDirectoryLength / HL_ENTRY_LENGTH;
	pPackage->lpDirectory = malloc(uiDirectoryLength + 1);
	if(fseek(pPackage->pFile, ReadUInt32(lpHeader + 4), SEEK_SET) != 0 || fread(pPackage->lpDirectory, HL_ENTRY_LENGTH, pPackage->uiEntryCount, pPackage->pFile) != pPackage->uiEntryCount)
		return 0;

	pPackage->lpPath = strdup(lpFileName);
	AddItem(pPackage, HL_NONE, "", 0, HL_ITEM_FOLDER);
	for(i = 0; i < pPackage->uiEntryCount; i++)
	{
		const uint8_t *lpEntry = pPackage->lpDirectory + i * HL_ENTRY_LENGTH;
		const char *lpName = (const char *)lpEntry;
		size_t uiLength = strnlen(lpName, HL_NAME_LENGTH);
		uint32_t uiFolder = 0, uiItem;
		const char *lpSlash;

		while((lpSlash = memchr(lpName, '/', uiLength)) != NULL)
		{
			size_t uiPart = lpSlash - lpName;
			if(uiPart > 0)
			{
				for(uiItem = pPackage->lpItems[uiFolder].uiFirstChild; uiItem != HL_NONE; uiItem = pPackage->lpItems[uiItem].uiNextSibling)
				{
					HLItem *pItem = &pPackage->lpItems[uiItem];
					if(pItem->iType == HL_ITEM_FOLDER && strlen(pItem->lpName) == uiPart && memcmp(pItem->lpName, lpName, uiPart) == 0)
						break;
				}
				uiFolder = uiItem != HL_NONE ? uiItem : AddItem(pPackage, uiFolder, lpName, uiPart, HL_ITEM_FOLDER);
			}
			uiLength -= uiPart + 1;
			lpName = lpSlash + 1;
		}

		uiItem = AddItem(pPackage, uiFolder, lpName, uiLength, HL_ITEM_FILE);
		pPackage->lpItems[uiItem].uiOffset = ReadUInt32(lpEntry + HL_NAME_LENGTH);
		pPackage->lpItems[uiItem].uiSize = ReadUInt32(lpEntry + HL_NAME_LENGTH + 4);
	}
	return 1;
}

/* Opens the package; on failure the package open before stays open. */
uint8_t hlPackageOpen(const char *lpFileName)
{
	HLPackage NewPackage;

	memset(&NewPackage, 0, sizeof(NewPackage));
	if(!ReadPackage(&NewPackage, lpFileName))
	{
		FreePackage(&NewPackage);
		return 0;
	}
	FreePackage(&Package);
	Package = NewPackage;
	return 1;
}

uint32_t hlPackageGetItemCount(void)
{
	return Package.uiItemCount;
}

uint32_t hlFolderGetCount(uint32_t uiFolder)
{
	return Package.lpItems[uiFolder].uiChildCount;
}

uint32_t hlFolderGetItem(uint32_t uiFolder, uint32_t uiIndex)
{
	uint32_t uiItem = Package.lpItems[uiFolder].uiFirstChild;

	while(uiIndex-- > 0)
		uiItem = Package.lpItems[uiItem].uiNextSibling;
	return uiItem;
}

const char *hlItemGetName(uint32_t uiItem)
{
	return Package.lpItems[uiItem].lpName;
}

int hlItemGetType(uint32_t uiItem)
{
	return Package.lpItems[uiItem].iType;
}

uint32_t hlFileGetSize(uint32_t uiItem)
{
	return Package.lpItems[uiItem].uiSize;
}

/* Reads a file's data in chunks into pOut, if given; answers 0 when it runs past the end of the
 * package, a write fails or the validate proc cancels. */
static int ReadFileData(uint32_t uiItem, FILE *pOut, int bValidate)
{
	HLItem *pItem = &Package.lpItems[uiItem];
	uint8_t lpChunk[HL_CHUNK], bCancel = 0;
	uint32_t uiDone = 0;

	if(fseek(Package.pFile, pItem->uiOffset, SEEK_SET) != 0)
		return 0;
	while(uiDone < pItem->uiSize)
	{
		size_t uiWant = pItem->uiSize - uiDone < HL_CHUNK ? pItem->uiSize - uiDone : HL_CHUNK;
		size_t uiRead = fread(lpChunk, 1, uiWant, Package.pFile);

		uiDone += uiRead;
		if(pOut != NULL && fwrite(lpChunk, 1, uiRead, pOut) != uiRead)
			return 0;
		if(bValidate && pValidateFileProgressProc != NULL)
			pValidateFileProgressProc(pItem, uiDone, pItem->uiSize, &bCancel);
		if(uiRead != uiWant || bCancel)
			return 0;
	}
	return 1;
}

uint8_t hlFileValidate(uint32_t uiItem)
{
	return ReadFileData(uiItem, NULL, 1);
}

/* Writes the item under the folder lpPath: a file as itself, a folder with all below it. */
uint8_t hlItemExtract(uint32_t uiItem, const char *lpPath)
{
	HLItem *pItem = &Package.lpItems[uiItem];
	char lpItemPath[4096];
	uint8_t bExtracted = 1;
	uint32_t uiChild;
	FILE *pOut;

	snprintf(lpItemPath, sizeof(lpItemPath), "%s/%s", lpPath, pItem->lpName);
	if(pItem->iType == HL_ITEM_FOLDER)
	{
		mkdir(lpItemPath, 0777);
		for(uiChild = pItem->uiFirstChild; uiChild != HL_NONE; uiChild = Package.lpItems[uiChild].uiNextSibling)
			bExtracted &= hlItemExtract(uiChild, lpItemPath);
		return bExtracted;
	}

	if(!bOverwriteFiles && access(lpItemPath, F_OK) == 0)
		return 1;
	if((pOut = fopen(lpItemPath, "wb")) == NULL)
		return 0;
	bExtracted = ReadFileData(uiItem, pOut, 0);
	return fclose(pOut) == 0 && bExtracted;
}

/* Writes the package anew, the files' data without gaps in directory order, into a temporary
 * file that replaces it only when finished and not cancelled; the package is then closed. */
uint8_t hlPackageDefragment(void)
{
	char lpTempPath[4096];
	uint8_t lpHeader[12], bCancel = 0;
	uint64_t uiBytesDone = 0, uiBytesTotal = 0;
	uint32_t i, j, uiOffset = sizeof(lpHeader);
	FILE *pOut;
	int bDone = 1;

	if(Package.pFile == NULL)
		return 0;
	snprintf(lpTempPath, sizeof(lpTempPath), "%s.tmp", Package.lpPath);
	if((pOut = fopen(lpTempPath, "wb")) == NULL)
		return 0;

	for(i = 0; i < Package.uiItemCount; i++)
		uiBytesTotal += Package.lpItems[i].uiSize;
	fseek(pOut, sizeof(lpHeader), SEEK_SET);
	/* Files were added in directory order, so the j-th file is the j-th entry. */
	for(i = 0, j = 0; i < Package.uiItemCount && bDone && !bCancel; i++)
	{
		HLItem *pItem = &Package.lpItems[i];

		if(pItem->iType == HL_ITEM_FOLDER)
			continue;
		bDone = ReadFileData(i, pOut, 0);
		WriteUInt32(Package.lpDirectory + j++ * HL_ENTRY_LENGTH + HL_NAME_LENGTH, uiOffset);
		uiOffset += pItem->uiSize;
		uiBytesDone += pItem->uiSize;
		if(pDefragmentProgressExProc != NULL)
			pDefragmentProgressExProc(pItem, j, Package.uiEntryCount, uiBytesDone, uiBytesTotal, &bCancel);
	}

	memcpy(lpHeader, "PACK", 4);
	WriteUInt32(lpHeader + 4, uiOffset);
	WriteUInt32(lpHeader + 8, Package.uiEntryCount * HL_ENTRY_LENGTH);
	bDone = bDone && !bCancel && fwrite(Package.lpDirectory, HL_ENTRY_LENGTH, Package.uiEntryCount, pOut) == Package.uiEntryCount;
	bDone = bDone && fseek(pOut, 0, SEEK_SET) == 0 && fwrite(lpHeader, 1, sizeof(lpHeader), pOut) == sizeof(lpHeader);
	bDone = fclose(pOut) == 0 && bDone;
	if(!bDone)
	{
		/* The package stays as it was; the new offsets in the directory are never read. */
		remove(lpTempPath);
		return 0;
	}

	fclose(Package.pFile);
	Package.pFile = NULL;
	bDone = rename(lpTempPath, Package.lpPath) == 0;
	FreePackage(&Package);
	return bDone;
}
