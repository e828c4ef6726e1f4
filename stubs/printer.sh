#!/usr/bin/env bash
# Stand-in printer: CUPS with the cups-pdf queue "PDF" as the default printer, which writes each
# job as a PDF under the user's ~/PDF. Waits for a scheduler that answers, and starts cupsd
# again until one does (one that is ending, or a zombie, still shows in pgrep).
set -e
for i in $(seq 50); do
	lpstat -r 2>/dev/null | grep -q "scheduler is running" && break
	cupsd || true
	sleep 0.1
done
lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
