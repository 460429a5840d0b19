/*
 * Decodes bits and multi-bit symbols from a range-coded byte stream using adaptive probabilities.
 * BitDecoder keeps one 11-bit probability that the next bit is 0. It narrows the shared Decoder's
 * Range and Code by that probability, pulling in another input byte when Range drops below 2^24.
 * BitTreeDecoder arranges 2^n of these models as a binary tree and reads an n-bit symbol by
 * walking it one bit at a time. Decode takes the most significant bit first, while both
 * ReverseDecode forms take the least significant bit first. Init sets each probability to half
 * before decoding starts.
 */
using System;
using System.Text;

namespace SevenZip.Compression.RangeCoder
{
    struct BitDecoder
    {
        const int kNumBitModelTotalBits = 11;
        const uint kBitModelTotal = (1 << kNumBitModelTotalBits);
        const int kNumMoveBits = 5;
        const uint kTopValue = (1u << 24);

        uint Prob;

        public void UpdateModel(int numMoveBits, uint symbol)
        {
            // Moves Prob a 1/2^numMoveBits share toward 2048 after a 0 and toward 0 after a 1.
            // With a shift of 5 and Prob at 1024, a 0 gives 1056.
            if (symbol == 0)
                Prob += (kBitModelTotal - Prob) >> numMoveBits;
            else
                Prob -= (Prob) >> numMoveBits;
        }

        public void Init() { Prob = kBitModelTotal >> 1; }

        public uint Decode(Decoder rangeDecoder)
        {
            // Splits the current range in proportion to Prob/2048; a Code below the split means
            // the bit is 0.
            uint newBound = (uint)(rangeDecoder.Range >> kNumBitModelTotalBits) * (uint)Prob;
            if (rangeDecoder.Code < newBound)
            {
                rangeDecoder.Range = newBound;
                Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
                // Normalisation: once Range falls under 2^24, one more input byte is shifted into
                // Code and Range grows by 8 bits to match.
                if (rangeDecoder.Range < kTopValue)
                {
                    rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
                    rangeDecoder.Range <<= 8;
                }
                return 0;
            }
            else
            {
                rangeDecoder.Range -= newBound;
                rangeDecoder.Code -= newBound;
                Prob -= (Prob) >> kNumMoveBits;
                if (rangeDecoder.Range < kTopValue)
                {
                    rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
                    rangeDecoder.Range <<= 8;
                }
                return 1;
            }
        }
    }

    struct BitTreeDecoder
    {
        BitDecoder[] Models;
        int NumBitLevels;

        public BitTreeDecoder(int numBitLevels)
        {
            NumBitLevels = numBitLevels;
            // Index 0 is never visited, because every walk starts at node 1; Init skips it for the
            // same reason.
            Models = new BitDecoder[1 << numBitLevels];
        }

        public void Init()
        {
            for (uint i = 1; i < (1 << NumBitLevels); i++)
                Models[i].Init();
        }

        public uint Decode(Decoder rangeDecoder)
        {
            uint m = 1;
            for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
                m = (m << 1) + Models[m].Decode(rangeDecoder);
            return m - ((uint)1 << NumBitLevels);
        }

        public uint ReverseDecode(Decoder rangeDecoder)
        {
            uint m = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                uint bit = Models[m].Decode(rangeDecoder);
                m <<= 1;
                m += bit;
                // The first bit lands lowest, so bits 1,0,1 give the symbol 1 + 4 = 5 while m
                // follows the same nodes as in Decode.
                symbol |= (bit << bitIndex);
            }
            return symbol;
        }

        public static uint ReverseDecode(BitDecoder[] Models, uint startIndex,
            Decoder rangeDecoder, int NumBitLevels)
        {
            uint m = 1;
            uint symbol = 0;
            for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
            {
                // Reads models from a shared array at offset startIndex. The walk touches entries
                // from startIndex + 1 to startIndex + 2^n - 1.
                uint bit = Models[startIndex + m].Decode(rangeDecoder);
                m <<= 1;
                m += bit;
                symbol |= (bit << bitIndex);
            }
            return symbol;
        }
    }
}
