/* Stand-in for libs\PrineTo\PrineTo.dll, the IC card reader on a serial port.
 * PRINETO_PORT names the COM number the reader sits on; PRINETO_CARD the number of the card on it
 * (unset or empty: no card). Beeps are told on standard error. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static int return_result = -1;
static uint16_t return_value[256];

static int reader_port(void)
{
    const char *port = getenv("PRINETO_PORT");
    return port && *port ? atoi(port) : -1;
}

/* The card number as a UTF-16 string; empty when there is no text to give. */
static void set_value(const char *text)
{
    memset(return_value, 0, sizeof return_value);
    for (size_t i = 0; text[i] && i < 255; i++)
        return_value[i] = (unsigned char)text[i];
}

int JSIS2_Init(unsigned char com)
{
    return_result = com == reader_port() ? 0 : 1;
    set_value("");
    return return_result;
}

void JSIS2_Release(unsigned char com)
{
    /* the stand-in holds nothing open between calls */
}

int JSIS2_GetIDNO(unsigned char com)
{
    const char *card = getenv("PRINETO_CARD");
    if (com != reader_port()) {
        return_result = 2;
        set_value("");
    } else if (!card || !*card) {
        return_result = 3;
        set_value("");
    } else {
        return_result = 0;
        set_value(card);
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
