/*
 * Stands in for the game's native LZ4Plugin: the four exports that src/LZ4Plugin.cs imports,
 * handing the work to the system's liblz4 (Debian package liblz4-dev). Built into
 * libLZ4Plugin.so by stubs/Stubs.csproj.
 * Every length counts bytes (also for the long[] overloads of WriteFile and LoadFile).
 * A file holds one raw LZ4 block (no header).
 */
#include <stdio.h>
#include <stdlib.h>
#include <lz4.h>

/* Compressed size in output, or 0 when it does not fit in output_length. */
int CompressBuffer(const char *input, int input_length, char *output, int output_length)
{
	return LZ4_compress_default(input, output, input_length, output_length);
}

/* Decompressed size in output, or negative on bad input (or too small an output). */
int DecompressBuffer(const char *input, int input_length, char *output, int output_length)
{
	return LZ4_decompress_safe(input, output, input_length, output_length);
}

/* Compresses length bytes of data into the file; bytes written, or negative on failure. */
int WriteFile(const char *fileName, const char *data, int length)
{
	int bound = LZ4_compressBound(length);
	char *block = malloc(bound);
	int size = block ? LZ4_compress_default(data, block, length, bound) : 0;
	FILE *f = size > 0 ? fopen(fileName, "wb") : NULL;
	int result = -1;
	if (f) {
		if (fwrite(block, 1, size, f) == (size_t)size)
			result = size;
		if (fclose(f) != 0)
			result = -1;
	}
	free(block);
	return result;
}

/* Decompresses the file into length bytes of dataBuffer; bytes produced, or negative on failure. */
int LoadFile(const char *fileName, char *dataBuffer, int length)
{
	FILE *f = fopen(fileName, "rb");
	if (!f)
		return -1;
	int result = -1;
	long size = fseek(f, 0, SEEK_END) == 0 ? ftell(f) : -1;
	char *block = size > 0 ? malloc(size) : NULL;
	if (block && fseek(f, 0, SEEK_SET) == 0 && fread(block, 1, size, f) == (size_t)size)
		result = LZ4_decompress_safe(block, dataBuffer, (int)size, length);
	free(block);
	fclose(f);
	return result;
}
