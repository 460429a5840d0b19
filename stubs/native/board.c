/*
 * Stand-in for the Windows calls PrisaTor makes to kernel32.dll and shell32.dll, for Mono on
 * Linux. Mono looks kernel32.dll functions up inside its own process, so this library is
 * loaded with LD_PRELOAD; a copy of it named shell32.dll beside the exe serves ShellExecute.
 *
 * The board: the LCD controller board is a device and is not rebuilt. CreateFile opens the
 * stand-in board named by the environment variable PRISATOR_BOARD (the path of its flash
 * image file), and DeviceIoControl answers the vendor SCSI commands that device/SCSI.cs lays
 * out and HT32F.cs sends. The file holds the internal flash, the external flash and the
 * board's mode, so it keeps what was written across runs; a new file is a blank board (all
 * flash erased to 0xFF), which stays in IAP mode.
 *
 * config.ini: GetPrivateProfileString and WritePrivateProfileString read and write INI files
 * for real.
 *
 * ShellExecute: the Windows shell is not rebuilt; it says what it was asked to open and
 * returns what the shell returns for a present or a missing file.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

/* ---------------------------------------------------------------- the board */

#define INTERNAL_SIZE   0x40000u    /* internal flash of the HT32F */
#define EXTERNAL_SIZE   0x800000u   /* external flash for the pictures */
#define MODE_OFFSET     (INTERNAL_SIZE + EXTERNAL_SIZE)
#define BOARD_FILE_SIZE (MODE_OFFSET + 1)
#define VERSION_ADDRESS 0x5000u     /* version block; the AP follows 1024 bytes later */
#define AP_ADDRESS      (VERSION_ADDRESS + 0x400u)
#define DEVICE_ID       0x03760001u

#define MODE_IAP 0
#define MODE_AP  1

#define HANDLE_VALUE    ((intptr_t)0x4B0A0D00)  /* not an fd, so Mono's own close rejects it */
#define INVALID_HANDLE  ((intptr_t)-1)

#define SCSI_GOOD            0x00
#define SCSI_CHECK_CONDITION 0x02

/* SCSI_PASS_THROUGH_DIRECT as SCSI.cs marshals it (natural alignment). */
struct scsi_pass_through_direct {
    uint16_t Length;
    uint8_t ScsiStatus;
    uint8_t PathId;
    uint8_t TargetId;
    uint8_t Lun;
    uint8_t CdbLength;
    uint8_t SenseInfoLength;
    uint8_t DataIn;
    uint32_t DataTransferLength;
    uint32_t TimeOutValue;
    void *DataBuffer;
    uint32_t SenseInfoOffset;
    uint8_t Cdb[16];
};

static int board_fd = -1;
static char board_path[4096];

/* Erases len bytes of the file from at (erased flash reads 0xFF); 0 on success. */
static int erase_range(int fd, off_t at, uint32_t len)
{
    static uint8_t erased[0x10000];
    memset(erased, 0xFF, sizeof erased);
    for (uint32_t done = 0; done < len; ) {
        uint32_t n = len - done < sizeof erased ? len - done : sizeof erased;
        if (pwrite(fd, erased, n, at + done) != (ssize_t)n)
            return -1;
        done += n;
    }
    return 0;
}

/* Opens the board that the setting names, once while it names the same file; a missing or
 * short file becomes a blank board. */
static int open_board(void)
{
    struct stat st;
    const char *path = getenv("PRISATOR_BOARD");
    if (path == NULL || *path == 0)
        return -1;
    if (board_fd >= 0 && strcmp(path, board_path) == 0)
        return board_fd;
    if (board_fd >= 0)
        close(board_fd);
    board_fd = -1;
    int fd = open(path, O_RDWR | O_CREAT, 0644);
    if (fd < 0)
        return -1;
    if (fstat(fd, &st) == 0 && st.st_size < BOARD_FILE_SIZE) {
        erase_range(fd, 0, MODE_OFFSET);
        uint8_t mode = MODE_IAP;
        pwrite(fd, &mode, 1, MODE_OFFSET);
    }
    snprintf(board_path, sizeof board_path, "%s", path);
    board_fd = fd;
    return fd;
}

static uint8_t board_mode(int fd)
{
    uint8_t mode = MODE_IAP;
    pread(fd, &mode, 1, MODE_OFFSET);
    return mode;
}

intptr_t CreateFile(const char *name, uint32_t access, uint32_t share, void *security,
                    uint32_t disposition, uint32_t flags, void *template_file)
{
    const char *path = getenv("PRISATOR_BOARD");
    if (name == NULL || path == NULL || strcmp(name, path) != 0 || open_board() < 0)
        return INVALID_HANDLE;
    return HANDLE_VALUE;
}

static uint32_t le32(const uint8_t *p)
{
    return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24);
}

static void put_le32(uint8_t *p, uint32_t v)
{
    p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24;
}

/* Maps a flash range to its place in the file; -1 when it lies outside that flash. */
static off_t flash_offset(int internal, uint32_t offset, uint32_t len)
{
    uint32_t size = internal ? INTERNAL_SIZE : EXTERNAL_SIZE;
    if (offset > size || len > size - offset)
        return -1;
    return internal ? offset : INTERNAL_SIZE + offset;
}

/* Answers one 10-byte vendor command; returns the SCSI status. */
static uint8_t board_command(int fd, struct scsi_pass_through_direct *sptd)
{
    uint8_t *cdb = sptd->Cdb;
    int internal = cdb[1] & 1;
    uint32_t offset = le32(cdb + 3);
    uint32_t len = le32(cdb + 7);
    uint8_t *data = sptd->DataBuffer;
    uint32_t transfer = sptd->DataTransferLength;
    off_t at;

    switch (cdb[0]) {
    case 0xF1: /* state: bit 31 set = running the AP, bit 1 = can reboot */
        if (data == NULL || transfer < 4)
            return SCSI_CHECK_CONDITION;
        memset(data, 0, transfer);
        put_le32(data, (board_mode(fd) == MODE_AP ? 0x80000000u : 0) | 0x02u);
        return SCSI_GOOD;
    case 0xF2: /* id, then the version block's address */
        if (data == NULL || transfer < 8)
            return SCSI_CHECK_CONDITION;
        memset(data, 0, transfer);
        put_le32(data, DEVICE_ID);
        put_le32(data + 4, VERSION_ADDRESS);
        return SCSI_GOOD;
    case 0xF3: /* write */
        at = flash_offset(internal, offset, len);
        if (at < 0 || data == NULL || transfer < len)
            return SCSI_CHECK_CONDITION;
        return pwrite(fd, data, len, at) == (ssize_t)len ? SCSI_GOOD : SCSI_CHECK_CONDITION;
    case 0xF4: /* read */
        at = flash_offset(internal, offset, len);
        if (at < 0 || data == NULL || transfer < len)
            return SCSI_CHECK_CONDITION;
        return pread(fd, data, len, at) == (ssize_t)len ? SCSI_GOOD : SCSI_CHECK_CONDITION;
    case 0xF5: /* erase */
        at = flash_offset(internal, offset, len);
        if (at < 0 || erase_range(fd, at, len) != 0)
            return SCSI_CHECK_CONDITION;
        return SCSI_GOOD;
    case 0xF6: { /* reboot: 1 = into IAP mode, 0 = into the AP, if there is one */
        uint8_t mode = MODE_IAP;
        if (offset == 0) {
            uint8_t ap[4];
            if (pread(fd, ap, 4, AP_ADDRESS) == 4 && le32(ap) != 0xFFFFFFFFu)
                mode = MODE_AP;
        }
        pwrite(fd, &mode, 1, MODE_OFFSET);
        return SCSI_GOOD;
    }
    default:
        return SCSI_CHECK_CONDITION;
    }
}

int DeviceIoControl(intptr_t device, int32_t code, void *in, int32_t in_size, void *out,
                    int32_t out_size, int32_t *returned, void *overlapped)
{
    int fd = open_board();
    errno = 0;
    if (device != HANDLE_VALUE || fd < 0 || in == NULL
            || in_size < (int32_t)sizeof(struct scsi_pass_through_direct))
        return 0;
    struct scsi_pass_through_direct *sptd = in;
    sptd->ScsiStatus = board_command(fd, sptd);
    if (out != NULL && out != in)
        memcpy(out, in, out_size < in_size ? out_size : in_size);
    if (returned != NULL)
        *returned = in_size;
    return 1;
}

/* ---------------------------------------------------------------- INI files */

struct ini {
    char **lines;
    int count;
};

static void ini_read(const char *file, struct ini *ini)
{
    char buffer[4096];
    ini->lines = NULL;
    ini->count = 0;
    FILE *f = fopen(file, "r");
    if (f == NULL)
        return;
    while (fgets(buffer, sizeof buffer, f) != NULL) {
        buffer[strcspn(buffer, "\r\n")] = 0;
        ini->lines = realloc(ini->lines, (ini->count + 1) * sizeof(char *));
        ini->lines[ini->count++] = strdup(buffer);
    }
    fclose(f);
}

static void ini_free(struct ini *ini)
{
    for (int i = 0; i < ini->count; i++)
        free(ini->lines[i]);
    free(ini->lines);
}

static const char *skip_space(const char *s)
{
    while (*s == ' ' || *s == '\t')
        s++;
    return s;
}

/* Length of s without its trailing blanks. */
static size_t trimmed_length(const char *s, size_t n)
{
    while (n > 0 && (s[n - 1] == ' ' || s[n - 1] == '\t'))
        n--;
    return n;
}

/* True when line is the header of section. */
static int is_section(const char *line, const char *section)
{
    line = skip_space(line);
    if (*line != '[')
        return 0;
    line = skip_space(line + 1);
    const char *end = strchr(line, ']');
    if (end == NULL)
        return 0;
    size_t n = trimmed_length(line, end - line);
    return section != NULL && strlen(section) == n && strncasecmp(line, section, n) == 0;
}

/* The value of line when it sets key, else NULL. */
static const char *key_value(const char *line, const char *key)
{
    line = skip_space(line);
    const char *eq = strchr(line, '=');
    if (eq == NULL || *line == '[' || *line == ';')
        return NULL;
    size_t n = trimmed_length(line, eq - line);
    if (strlen(key) != n || strncasecmp(line, key, n) != 0)
        return NULL;
    return skip_space(eq + 1);
}

uint32_t GetPrivateProfileString(const char *section, const char *key, const char *def,
                                 char *out, uint32_t size, const char *file)
{
    struct ini ini;
    const char *value = def != NULL ? def : "";
    size_t n;
    int in_section = 0;
    if (out == NULL || size == 0)
        return 0;
    ini_read(file, &ini);
    for (int i = 0; i < ini.count && section != NULL && key != NULL; i++) {
        const char *line = skip_space(ini.lines[i]);
        if (*line == '[') {
            in_section = is_section(line, section);
        } else if (in_section && key_value(line, key) != NULL) {
            value = key_value(line, key);
            break;
        }
    }
    n = trimmed_length(value, strlen(value));
    /* Windows drops one pair of quotes around a value. */
    if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) {
        value++;
        n -= 2;
    }
    if (n > size - 1)
        n = size - 1;
    memcpy(out, value, n);
    out[n] = 0;
    ini_free(&ini);
    return (uint32_t)n;
}

/* Writes key=value into section, creating the file, section and key as needed. A NULL value
 * deletes the key, a NULL key the whole section. */
uint32_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                   const char *file)
{
    struct ini ini;
    int section_at = -1, section_end = -1, key_at = -1;
    if (section == NULL || file == NULL)
        return 0;
    ini_read(file, &ini);
    for (int i = 0; i < ini.count; i++) {
        const char *line = skip_space(ini.lines[i]);
        if (*line == '[') {
            if (section_at >= 0 && section_end < 0)
                section_end = i;
            if (section_at < 0 && is_section(line, section))
                section_at = i;
        } else if (section_at >= 0 && section_end < 0 && key != NULL && key_at < 0
                   && key_value(line, key) != NULL) {
            key_at = i;
        }
    }
    if (section_at >= 0 && section_end < 0)
        section_end = ini.count;

    FILE *f = fopen(file, "w");
    if (f == NULL) {
        ini_free(&ini);
        return 0;
    }
    for (int i = 0; i < ini.count; i++) {
        if (key == NULL && i >= section_at && i < section_end)
            continue;
        if (i == key_at) {
            if (value != NULL)
                fprintf(f, "%s=%s\r\n", key, value);
            continue;
        }
        /* A new key goes at the end of its section. */
        if (key != NULL && value != NULL && key_at < 0 && i == section_end)
            fprintf(f, "%s=%s\r\n", key, value);
        fprintf(f, "%s\r\n", ini.lines[i]);
    }
    if (key != NULL && value != NULL && key_at < 0) {
        if (section_at < 0)
            fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
        else if (section_end == ini.count)
            fprintf(f, "%s=%s\r\n", key, value);
    }
    fclose(f);
    ini_free(&ini);
    return 1;
}

/* ---------------------------------------------------------------- the shell */

int64_t ShellExecute(int hwnd, const char *operation, const char *file, const char *parameters,
                     const char *directory, int show)
{
    char path[4096];
    snprintf(path, sizeof path, "%s", file != NULL ? file : "");
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    fprintf(stderr, "ShellExecute: %s %s\n", operation != NULL ? operation : "open", path);
    /* Above 32 is success; 2 is ERROR_FILE_NOT_FOUND. */
    return access(path, F_OK) == 0 ? 42 : 2;
}
