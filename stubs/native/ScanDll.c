/* Stand-in for Lib\ScanDll.dll, the IDC_V ID-card scanner. The scanner is the folder that
 * IDCV_SCANNER names; its files say what lies on the glass:
 *   device.txt       vid=, pid=, sam= (SAM id text), rfid= (RFID module state, 0 = none)
 *   card.txt         present while a card lies there: type=<card type> and SYSCAN_RST fields
 *                    (name=..., sex=..., UTF-8 text)
 *   card.png         the card's white-light image (the IR image is its gray version)
 *   head.png         the card holder's photo (printed on the card and stored in its chip)
 *   chip.txt         the chip's SYSCAN_RST fields, when the card has a chip
 *   fingerprint.bin  the chip's fingerprint block (1024 bytes), when present
 *   barcodes.txt     1D=, GM=, QR=, PDF417=, DM= (the text of each barcode on the card)
 * Beeps are told on standard error. Images are read and written by Debian's stb. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stddef.h>
#include <stb/stb_image.h>
#include <stb/stb_image_write.h>

#define GLASS_WIDTH 1280
#define GLASS_HEIGHT 1024
#define BARCODE_SIZE 4096
#define FINGERPRINT_SIZE 1024
#define SAM_SIZE 48

enum { OK = 0, NO_SCANNER = 1, NO_CARD = 2, WRONG_TYPE = 3, NO_CHIP = 4, IMAGE_ERROR = 5, TOO_SMALL = 6 };

typedef struct {
    char name[40], SurnameCH[100], nameCH[100], sex[10], Gender[10], birthday[50], people[20],
        signdate[50], validterm[50], address[200], number[40], organs[50], SurnameEN[100],
        nameEN[100], ENfullname[40], Nationality[200], id[100], Leavetime[50], placeCH[100],
        placeEN[100], BirthplaceCH[100], BirthplaceEN[100], szCodeOne[256], szCodeTwo[256],
        szCodeThree[256], Permitnumber_number[40], Vocational[200], DocumentsCategory[100],
        Other[200];
} SYSCAN_RST;
_Static_assert(sizeof(SYSCAN_RST) == 3018, "SYSCAN_RST must match API.SYSCAN_RST");

#define FIELD(f) { #f, offsetof(SYSCAN_RST, f), sizeof(((SYSCAN_RST *)0)->f) }
static const struct { const char *name; size_t offset, size; } fields[] = {
    FIELD(name), FIELD(SurnameCH), FIELD(nameCH), FIELD(sex), FIELD(Gender), FIELD(birthday),
    FIELD(people), FIELD(signdate), FIELD(validterm), FIELD(address), FIELD(number),
    FIELD(organs), FIELD(SurnameEN), FIELD(nameEN), FIELD(ENfullname), FIELD(Nationality),
    FIELD(id), FIELD(Leavetime), FIELD(placeCH), FIELD(placeEN), FIELD(BirthplaceCH),
    FIELD(BirthplaceEN), FIELD(szCodeOne), FIELD(szCodeTwo), FIELD(szCodeThree),
    FIELD(Permitnumber_number), FIELD(Vocational), FIELD(DocumentsCategory), FIELD(Other),
};

static char scanner[4096];

static const char *file_path(const char *name)
{
    static char path[4200];
    snprintf(path, sizeof path, "%s/%s", scanner, name);
    return path;
}

static int exists(const char *name)
{
    FILE *f = *scanner ? fopen(file_path(name), "rb") : NULL;
    if (f)
        fclose(f);
    return f != NULL;
}

/* Calls back for every key=value line of one of the scanner's text files. */
static int each_value(const char *file, void (*found)(const char *, const char *, void *), void *state)
{
    char line[4096];
    FILE *f = *scanner ? fopen(file_path(file), "r") : NULL;
    if (!f)
        return 0;
    while (fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '=');
        if (!eq)
            continue;
        *eq = '\0';
        eq[strcspn(eq + 1, "\r\n") + 1] = '\0';
        found(line, eq + 1, state);
    }
    fclose(f);
    return 1;
}

struct lookup { const char *key; char *out; size_t size; int found; };

static void match_value(const char *key, const char *value, void *state)
{
    struct lookup *l = state;
    if (strcmp(key, l->key) == 0) {
        snprintf(l->out, l->size, "%s", value);
        l->found = (int)strlen(l->out);
    }
}

/* The value's length, or -1 when the key is missing; the value is cut to size - 1 bytes. */
static int value_of(const char *file, const char *key, char *out, size_t size)
{
    struct lookup l = { key, out, size, -1 };
    each_value(file, match_value, &l);
    return l.found;
}

static void fill_field(const char *key, const char *value, void *rst)
{
    for (size_t i = 0; i < sizeof fields / sizeof *fields; i++)
        if (strcmp(key, fields[i].name) == 0)
            strncpy((char *)rst + fields[i].offset, value, fields[i].size - 1);
}

static void read_fields(const char *file, SYSCAN_RST *rst)
{
    memset(rst, 0, sizeof *rst);
    each_value(file, fill_field, rst);
}

/* Writes the card image (comp 1: IR gray, 3: white light) or the holder's photo as a BMP to
 * exactly the path given; an empty or missing path asks for nothing. */
static int write_image(const char *image, int comp, const char *path)
{
    int w, h, n, ok;
    unsigned char *pixels;
    if (!path || !*path)
        return OK;
    pixels = stbi_load(file_path(image), &w, &h, &n, comp);
    if (!pixels)
        return IMAGE_ERROR;
    ok = stbi_write_bmp(path, w, h, comp, pixels);
    stbi_image_free(pixels);
    return ok ? OK : IMAGE_ERROR;
}

static int comp_of(int image_type)
{
    return image_type == 1 ? 3 : 1;
}

static int card_state(void)
{
    if (!*scanner)
        return NO_SCANNER;
    return exists("card.txt") ? OK : NO_CARD;
}

/* The card's image (comp 1: IR gray, 3: white light), no larger than the glass; NULL, with the
 * reason in state, when there is none. */
static unsigned char *load_card(int comp, int *width, int *height, int *state)
{
    int n;
    unsigned char *pixels;
    if ((*state = card_state()) != OK)
        return NULL;
    pixels = stbi_load(file_path("card.png"), width, height, &n, comp);
    if (!pixels) {
        *state = IMAGE_ERROR;
    } else if (*width > GLASS_WIDTH || *height > GLASS_HEIGHT) {
        stbi_image_free(pixels);
        pixels = NULL;
        *state = TOO_SMALL;
    }
    return pixels;
}

static int recognise(int card_type, SYSCAN_RST *rst)
{
    char type[16];
    int state = card_state();
    if (state != OK)
        return state;
    if (value_of("card.txt", "type", type, sizeof type) < 0 || atoi(type) != card_type)
        return WRONG_TYPE;
    read_fields("card.txt", rst);
    return OK;
}

int IO_HasScanner(const char *device_name, void *handle)
{
    const char *folder = getenv("IDCV_SCANNER");
    snprintf(scanner, sizeof scanner, "%s", folder ? folder : "");
    if (!exists("device.txt")) {
        *scanner = '\0';
        return NO_SCANNER;
    }
    return OK;
}

int IO_GetDevTopState(void)
{
    return card_state() == OK;
}

int IO_GetIDResult(int card_type, const char *ir_file, const char *wh_file, const char *ir_photo,
                   const char *wh_photo, int compress, SYSCAN_RST *rst)
{
    int state = recognise(card_type, rst);
    if (state == OK)
        state = write_image("card.png", 1, ir_file);
    if (state == OK)
        state = write_image("card.png", 3, wh_file);
    if (state == OK)
        state = write_image("head.png", 1, ir_photo);
    if (state == OK)
        state = write_image("head.png", 3, wh_photo);
    return state;
}

int IO_GetIDImage_File(int image_type, int card_type, int compress, const char *file)
{
    int state = card_state();
    return state == OK ? write_image("card.png", comp_of(image_type), file) : state;
}

int IO_GetIDImage_Buff(int image_type, int card_type, unsigned char *buffer, int *width, int *height)
{
    int comp = comp_of(image_type), state;
    unsigned char *pixels = load_card(comp, width, height, &state);
    if (pixels) {
        memcpy(buffer, pixels, (size_t)*width * *height * comp);
        stbi_image_free(pixels);
    }
    return state;
}

int IO_IdentifyCard_Buff(unsigned char *buffer, int width, int height, int image_type,
                         int card_type, SYSCAN_RST *rst)
{
    if (width <= 0 || height <= 0)
        return IMAGE_ERROR;
    return recognise(card_type, rst);
}

int IO_IdentifyCard_File(const char *file, int card_type, const char *photo, SYSCAN_RST *rst)
{
    int w, h, n, state;
    if (!stbi_info(file, &w, &h, &n))
        return IMAGE_ERROR;
    state = recognise(card_type, rst);
    return state == OK ? write_image("head.png", 3, photo) : state;
}

/* Lays the card, centred, on the black 1280 x 1024 glass: IR as 8-bit gray, white light as
 * 24-bit RGB. */
int IO_CaptureImage(unsigned char *ir, int ir_size, unsigned char *wh, int wh_size)
{
    int w, h, state;
    unsigned char *gray, *color;
    if (ir_size < GLASS_WIDTH * GLASS_HEIGHT || wh_size < GLASS_WIDTH * GLASS_HEIGHT * 3)
        return TOO_SMALL;
    if (!(gray = load_card(1, &w, &h, &state)))
        return state;
    color = load_card(3, &w, &h, &state);
    memset(ir, 0, GLASS_WIDTH * GLASS_HEIGHT);
    memset(wh, 0, GLASS_WIDTH * GLASS_HEIGHT * 3);
    for (int y = 0; color && y < h; y++) {
        size_t at = (size_t)(y + (GLASS_HEIGHT - h) / 2) * GLASS_WIDTH + (GLASS_WIDTH - w) / 2;
        memcpy(ir + at, gray + (size_t)y * w, w);
        memcpy(wh + at * 3, color + (size_t)y * w * 3, (size_t)w * 3);
    }
    stbi_image_free(gray);
    stbi_image_free(color);
    return state;
}

/* Cuts the card back out of a glass image: the box around every pixel that is not black. */
int IO_ProcessImage(unsigned char *source, int image_type, int card_type, unsigned char *result,
                    int *width, int *height)
{
    int comp = comp_of(image_type), left = GLASS_WIDTH, top = GLASS_HEIGHT, right = -1, bottom = -1;
    for (int y = 0; y < GLASS_HEIGHT; y++)
        for (int x = 0; x < GLASS_WIDTH; x++)
            for (int c = 0; c < comp; c++)
                if (source[((size_t)y * GLASS_WIDTH + x) * comp + c]) {
                    left = x < left ? x : left;
                    right = x > right ? x : right;
                    top = y < top ? y : top;
                    bottom = y > bottom ? y : bottom;
                }
    if (right < 0)
        return NO_CARD;
    *width = right - left + 1;
    *height = bottom - top + 1;
    for (int y = 0; y < *height; y++)
        memcpy(result + (size_t)y * *width * comp,
               source + ((size_t)(y + top) * GLASS_WIDTH + left) * comp, (size_t)*width * comp);
    return OK;
}

int IO_SaveImgFile(const char *file, unsigned char *image, int width, int height, int bit_count,
                   int jpeg_quality)
{
    return stbi_write_bmp(file, width, height, bit_count / 8, image) ? OK : IMAGE_ERROR;
}

int IO_CreateCalibrateData(void)
{
    return card_state();
}

int IO_WriteCalibData(int background)
{
    return card_state();
}

int IO_GetRFIDState(void)
{
    char state[16];
    return *scanner && value_of("device.txt", "rfid", state, sizeof state) > 0 ? atoi(state) : 0;
}

int IO_StartRFID(void)
{
    return IO_GetRFIDState() != 0;
}

int IO_SearchCard(void)
{
    int state = card_state();
    return state == OK && !exists("chip.txt") ? NO_CHIP : state;
}

int IO_SelectCard(void)
{
    return IO_SearchCard();
}

static int read_chip(SYSCAN_RST *rst, const char *head_file, int *fingerprint_flag,
                     unsigned char *fingerprint)
{
    int state = IO_SearchCard();
    FILE *f;
    if (state != OK)
        return state;
    read_fields("chip.txt", rst);
    state = write_image("head.png", 3, head_file);
    if (fingerprint_flag) {
        *fingerprint_flag = 0;
        if ((f = fopen(file_path("fingerprint.bin"), "rb"))) {
            *fingerprint_flag = fread(fingerprint, 1, FINGERPRINT_SIZE, f) > 0;
            fclose(f);
        }
    }
    return state;
}

int IO_ReadCard2(SYSCAN_RST *rst, int *fingerprint_flag, unsigned char *fingerprint)
{
    return read_chip(rst, "picture.bmp", fingerprint_flag, fingerprint);
}

int IO_SSReadCard2(SYSCAN_RST *rst, const char *head_file)
{
    return read_chip(rst, head_file, NULL, NULL);
}

int IO_SSReadCard22(SYSCAN_RST *rst, const char *head_file, int *fingerprint_flag,
                    unsigned char *fingerprint)
{
    return read_chip(rst, head_file, fingerprint_flag, fingerprint);
}

int IO_DecodeBarcode2(int kinds, int paper_type, const char *ir_file, const char *wh_file,
                      int jpeg_quality, unsigned char *b1d, int *len1d, unsigned char *gm,
                      int *len_gm, unsigned char *qr, int *len_qr, unsigned char *pdf417,
                      int *len_pdf417, unsigned char *dm, int *len_dm)
{
    static const char *names[] = { "1D", "GM", "QR", "PDF417", "DM" };
    unsigned char *buffers[] = { b1d, gm, qr, pdf417, dm };
    int *lengths[] = { len1d, len_gm, len_qr, len_pdf417, len_dm };
    char text[BARCODE_SIZE + 1];
    int state = card_state();
    if (state == OK)
        state = write_image("card.png", 1, ir_file);
    if (state == OK)
        state = write_image("card.png", 3, wh_file);
    if (state != OK)
        return state;
    for (int i = 0; i < 5; i++) {
        int length = kinds & (1 << i) ? value_of("barcodes.txt", names[i], text, sizeof text) : -1;
        *lengths[i] = length > 0 ? length : 0;
        memcpy(buffers[i], text, *lengths[i]);
    }
    return OK;
}

void IO_Notify(int time)
{
    fprintf(stderr, "ScanDll: beep and light (%d ms)\n", time);
}

void IO_NotifyBeep(int time)
{
    fprintf(stderr, "ScanDll: beep (%d ms)\n", time);
}

void IO_GetVidPid(int *vid, int *pid)
{
    char value[16];
    *vid = value_of("device.txt", "vid", value, sizeof value) > 0 ? (int)strtol(value, NULL, 0) : 0;
    *pid = value_of("device.txt", "pid", value, sizeof value) > 0 ? (int)strtol(value, NULL, 0) : 0;
}

int IO_ReadSAMID(unsigned char *message, int *length)
{
    char sam[SAM_SIZE + 1];
    if (!*scanner)
        return NO_SCANNER;
    *length = value_of("device.txt", "sam", sam, sizeof sam);
    if (*length < 0)
        return NO_CHIP;
    memcpy(message, sam, *length);
    return OK;
}
