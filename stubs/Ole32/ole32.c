/*
 * STAND-IN for Windows' Ole32.dll, which is not on Linux: only CreateStreamOnHGlobal, whose
 * stream answers QueryInterface (IUnknown, IStream), AddRef, Release and Read. Built into
 * libOle32.so by Ole32.targets, where Mono looks for [DllImport("Ole32.dll")].
 */
#include <malloc.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define S_FALSE 1
#define E_NOINTERFACE ((int32_t)0x80004002)
#define E_OUTOFMEMORY ((int32_t)0x8007000E)

typedef struct
{
	uint32_t data1;
	uint16_t data2;
	uint16_t data3;
	uint8_t data4[8];
} GUID;

typedef struct Stream Stream;

typedef struct
{
	int32_t (*QueryInterface)(Stream *self, const GUID *iid, void **object);
	uint32_t (*AddRef)(Stream *self);
	uint32_t (*Release)(Stream *self);
	int32_t (*Read)(Stream *self, void *pv, uint32_t cb, uint32_t *pcbRead);
} StreamVtbl;

struct Stream
{
	const StreamVtbl *vtbl;
	uint32_t refs;
	uint8_t *block;
	size_t size;
	size_t position;
	int deleteOnRelease;
};

/* IUnknown is {00000000-0000-0000-C000-000000000046}, IStream {0000000C-0000-0000-C000-000000000046} */
static const uint8_t s_comData4[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static uint32_t AddRef(Stream *self)
{
	return ++self->refs;
}

static int32_t QueryInterface(Stream *self, const GUID *iid, void **object)
{
	if ((iid->data1 != 0x00000000 && iid->data1 != 0x0000000C) || iid->data2 != 0 || iid->data3 != 0
		|| memcmp(iid->data4, s_comData4, sizeof(s_comData4)) != 0)
	{
		*object = NULL;
		return E_NOINTERFACE;
	}
	AddRef(self);
	*object = self;
	return S_OK;
}

static uint32_t Release(Stream *self)
{
	uint32_t refs = --self->refs;
	if (refs == 0)
	{
		if (self->deleteOnRelease)
			free(self->block);
		free(self);
	}
	return refs;
}

/* Reads on from where the last read stopped; S_FALSE when fewer than cb bytes were left. */
static int32_t Read(Stream *self, void *pv, uint32_t cb, uint32_t *pcbRead)
{
	size_t count = self->size - self->position;
	if (count > cb)
		count = cb;
	memcpy(pv, self->block + self->position, count);
	self->position += count;
	if (pcbRead != NULL)
		*pcbRead = (uint32_t)count;
	return count == cb ? S_OK : S_FALSE;
}

static const StreamVtbl s_streamVtbl = { QueryInterface, AddRef, Release, Read };

int32_t CreateStreamOnHGlobal(void *hGlobal, int32_t deleteOnRelease, Stream **stream)
{
	Stream *self = calloc(1, sizeof(Stream));
	if (self == NULL)
		return E_OUTOFMEMORY;
	self->vtbl = &s_streamVtbl;
	self->refs = 1;
	self->block = hGlobal;
	/* the block's size, as GlobalSize gives it on Windows */
	self->size = malloc_usable_size(hGlobal);
	self->deleteOnRelease = deleteOnRelease;
	*stream = self;
	return S_OK;
}
