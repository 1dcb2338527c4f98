/*
 * Turns a raw 16-bit outcome number into an immutable pair of that number and a named
 * SuccessCodeType. The ushort constructor picks the type from a fixed table: 0 is success, 1 is a
 * pending entry into configuration mode, and 2 through 23 are specific errors. Any other number
 * falls back to ERROR_UNKNOWN_SUCCESS_CODE_VALUE. Both values are set once in a constructor and
 * are only read afterwards through the two properties.
 */
using System;

namespace CALVAVO.GaldeNo
{
    public class SuccessCode
    {
        /// <summary>
        /// Raw number exactly as passed in, kept even when it has no named type, so callers can
        /// still report the unrecognised value.
        /// </summary>
        private readonly ushort _NumericID;
        /// <summary>
        /// Always consistent with _NumericID because only the constructors assign it; readonly
        /// stops later changes.
        /// </summary>
        private readonly SuccessCodeType _Type;

        /// <summary>New SuccessCode with default value SUCCESS.</summary>
        public SuccessCode()
        {
            // Matches what the ushort constructor gives for 0, so new SuccessCode() and new
            // SuccessCode(0) carry the same pair.
            this._NumericID = 0;
            this._Type = SuccessCodeType.SUCCESS;
        }

        /// <summary>New SuccessCode from ushort</summary>
        public SuccessCode(ushort numericID)
        {
            this._NumericID = numericID;
            // One case per known value with no gaps from 0 to 23; each case ends in break, so
            // exactly one type is assigned per call.
            switch (this._NumericID)
            {
                case 0:
                    this._Type = SuccessCodeType.SUCCESS;
                    break;
                case 1:
                    this._Type = SuccessCodeType.PENDING_ENTER_CONFIGURATION_MODE;
                    break;
                case 2:
                    this._Type = SuccessCodeType.ERROR_ENTER_CONFIGURATION_MODE_FAILED;
                    break;
                case 3:
                    this._Type = SuccessCodeType.ERROR_GENERAL_PURPOSE;
                    break;
                case 4:
                    this._Type = SuccessCodeType.ERROR_ILLEGAL_DATA_VALUE;
                    break;
                case 5:
                    this._Type = SuccessCodeType.ERROR_ILLEGAL_PARAMETER;
                    break;
                case 6:
                    this._Type = SuccessCodeType.ERROR_PASSWORD_INCORRECT;
                    break;
                case 7:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_MODE_ALREADY_ACTIVE;
                    break;
                case 8:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_MODE_EXPECTED;
                    break;
                case 9:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_PAGE_OUT_OF_BOUNDS;
                    break;
                case 10:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_SIZE_MISMATCH;
                    break;
                case 11:
                    this._Type = SuccessCodeType.ERROR_CONFIGURAITON_CRC_MISMATCH;
                    break;
                case 12:
                    this._Type = SuccessCodeType.ERROR_NVM_WRITE_FAILED;
                    break;
                case 13:
                    this._Type = SuccessCodeType.ERROR_BIT_ARRAY_ID_INVALID;
                    break;
                case 14:
                    this._Type = SuccessCodeType.ERROR_FAULT_LOG_ENTRY_INDEX_INVALID;
                    break;
                case 15:
                    this._Type = SuccessCodeType.ERROR_MODULE_INDEX_INVALID;
                    break;
                case 16:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_LOG_WRITE_ERROR;
                    break;
                case 17:
                    this._Type = SuccessCodeType.ERROR_NVRAM_READ_ERROR;
                    break;
                case 18:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_BAD_FORMAT_ID;
                    break;
                case 19:
                    this._Type = SuccessCodeType.ERROR_INVALID_CONFIGURATION_SEQUENCE;
                    break;
                case 20:
                    this._Type = SuccessCodeType.ERROR_INVALID_INVERSE_FIELD;
                    break;
                case 21:
                    this._Type = SuccessCodeType.ERROR_CONFIGURATION_TOO_LARGE;
                    break;
                case 22:
                    this._Type = SuccessCodeType.ERROR_NOTES_TOO_LARGE;
                    break;
                case 23:
                    this._Type = SuccessCodeType.ERROR_NVRAM_CONTENT_INVALID;
                    break;
                // Catches 24 up to 65535, for example 24 becomes ERROR_UNKNOWN_SUCCESS_CODE_VALUE
                // while NumericID still reads 24.
                default:
                    this._Type = SuccessCodeType.ERROR_UNKNOWN_SUCCESS_CODE_VALUE;
                    break;
            }
        }

        /// <summary>
        /// Returns the stored input unchanged, so for unknown values it is the only way to recover
        /// what was received.
        /// </summary>
        public ushort NumericID
        {
            get { return this._NumericID; }
        }

        /// <summary>
        /// Named outcome derived from NumericID; every path through the constructor sets it.
        /// </summary>
        public SuccessCodeType Type
        {
            get { return this._Type; }
        }
    }
}
