#!/usr/bin/env bash
# Stand-in printer: CUPS with the cups-pdf queue "PDF" as the default printer, which writes each
# job as a PDF under the user's ~/PDF. Starts cupsd only when it isn't running.
set -e
pgrep -x cupsd >/dev/null || cupsd
for i in $(seq 50); do lpstat -r >/dev/null 2>&1 && break; sleep 0.1; done
lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
