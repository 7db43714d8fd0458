/* Stand-in for the native scan library's shared helpers (declared here, defined in scan.c). */
#ifndef STUB_H
#define STUB_H

/* $STUB_DEVICES/scan, or NULL when STUB_DEVICES is unset or the folder is missing. */
const char *stub_dir(void);
/* Value of KEY in $STUB_DEVICES/scan/device.txt (key=value lines, read afresh), or NULL. */
const char *stub_desc(const char *key);
long stub_desc_long(const char *key, long def);
/* Sets the last result value and message returned by the last-error functions. */
void stub_set_error(unsigned code, const char *msg);

/* Image work: include <stb/stb_image.h> and <stb/stb_image_write.h> with no IMPLEMENTATION
   define; the Makefile links Debian's libstb (-lstb), which holds the stb functions. */

/* State of a device handle (CommState: 0 Good, 1 Pending, 2 Unplugged, 3 Closed; 3 for an
   unknown handle), and a log message through the registered handler at the set level. */
int stub_dev_state(void *dev);
void stub_log(unsigned level, const char *fmt, ...);

#endif
