/* Stand-in for libs\PrineTo\PrineTo.dll, the IC card reader on a serial port.
 * PRINETO_PORT names the COM number the reader sits on; PRINETO_CARD the number of the card on it
 * (unset or empty: no card). Beeps are told on standard error. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int return_result = -1;
static uint16_t return_value[256];
static int opened_com = -1;

static int reader_port(void)
{
    const char *port = getenv("PRINETO_PORT");
    return port && *port ? atoi(port) : -1;
}

static void set_value(const char *text, int utf16)
{
    memset(return_value, 0, sizeof return_value);
    if (utf16) {
        for (size_t i = 0; text[i] && i < 255; i++)
            return_value[i] = (unsigned char)text[i];
    } else {
        strncpy((char *)return_value, text, sizeof return_value - 1);
    }
}

int JSIS2_Init(unsigned char com)
{
    return_result = com == reader_port() ? 0 : 1;
    if (return_result == 0)
        opened_com = com;
    set_value("", 0);
    return return_result;
}

void JSIS2_Release(unsigned char com)
{
    if (opened_com == com)
        opened_com = -1;
}

int JSIS2_GetIDNO(unsigned char com)
{
    const char *card = getenv("PRINETO_CARD");
    if (com != reader_port()) {
        return_result = 2;
        set_value("", 1);
    } else if (!card || !*card) {
        return_result = 3;
        set_value("", 1);
    } else {
        return_result = 0;
        set_value(card, 1);
    }
    return return_result;
}

int JSIS2_SpeakOne(unsigned char com)
{
    fprintf(stderr, "PrineTo COM%d: beep\n", com);
    return 0;
}

int JSIS2_SpeakThree(unsigned char com)
{
    fprintf(stderr, "PrineTo COM%d: beep beep beep\n", com);
    return 0;
}

int JSIS2_GetReturnResult(void)
{
    return return_result;
}

void *JSIS2_GetReturnValue(void)
{
    return return_value;
}
